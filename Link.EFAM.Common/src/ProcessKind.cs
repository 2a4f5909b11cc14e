namespace Link.EFAM.Common
{
    /// <summary>
    /// The kind of a process, as the filter and the engine tell processes apart.
    /// </summary>
    public enum ProcessKind
    {
        Unknown = 0,
        IdleOrSystem,
        System,
        Shell,
        CommandPrompt,
        MSOffice,
        Explorer,
        AcrobatReader
    }
}
