/// <summary>
/// Factory that creates the IStateHolder used to track pending state.
/// </summary>
internal interface IProviderFactory
{
    IStateHolder CreateStateHolder();
}
