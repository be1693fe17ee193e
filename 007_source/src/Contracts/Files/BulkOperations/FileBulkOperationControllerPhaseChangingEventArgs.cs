/*
 * Event data naming the phase a bulk-operation controller is moving to, set once in the
 * constructor.
 */
namespace JalvaDor.Contracts.Files.BulkOperations
{
    public class FileBulkOperationControllerPhaseChangingEventArgs
    {
        public FileBulkOperationControllerPhaseChangingEventArgs(FileBulkOperationControllerPhases newPhase) => NewPhase = newPhase;

        public FileBulkOperationControllerPhases NewPhase { get; }
    }
}
