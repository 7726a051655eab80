namespace GalsaNia.Core.Application
{
    /// <summary>
    /// An object that is initialized, possibly after its dependencies, and can be de-initialized.
    /// </summary>
    public interface IInitializable
    {
        InitPriority Priority { get; }
        void InitPhase(InitPriority phase);
        bool IsInitialized { get; }
        void Initialize();
        void DeInitialize();
    }
}
