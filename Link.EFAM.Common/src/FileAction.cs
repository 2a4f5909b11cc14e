namespace Link.EFAM.Common
{
    /// <summary>
    /// A file or folder action that the filter reports.
    /// </summary>
    public enum FileAction
    {
        Open,
        Modify,
        Create,
        CreateDirectory,
        Delete,
        DeleteDirectory,
        Move,
        MoveDirectory,
        Rename,
        RenameDirectory,
        Copy
    }
}
