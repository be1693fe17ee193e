// Missing from the first commit: whether CloudConnectionUIProvider opens the connection dialog for a new connection or
// for an existing one (the two values its callers name).
internal enum ConnectionEditMode
{
    ModeCreate,
    ModeEdit
}
