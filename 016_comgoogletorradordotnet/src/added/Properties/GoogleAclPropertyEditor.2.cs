// Missing from the first commit: the other halves of GoogleAclPropertyEditor's states: ee loads the node's ACL (the
// bucket's default object ACL when the editor's option is set) in the operation UI, os cancels it, and eb keeps the
// loaded ACL and lets the ACL dialog open.
using System.Threading.Tasks;
using JalvaDor.Contracts.Operations;
using JalvaDor.Google.Contracts.AccessControl;

internal sealed partial class GoogleAclPropertyEditor
{
    private sealed partial class AclEditorState
    {
        public void eb(OperationStopEventArgs<GoogleAcl> e)
        {
            if (e.IsSucceeded)
            {
                acl = e.Result;
                showDialog = true;
            }
        }
    }

    private sealed partial class AclOperationState
    {
        public Task<GoogleAcl> ee()
        {
            return state.owner.aclService.Value.GetAclAsync(state.owner.fileSystemProvider.Project, state.owner.nodeID, state.owner.option, cancellationSource.Token);
        }

        public void os()
        {
            cancellationSource.Cancel();
        }
    }
}
