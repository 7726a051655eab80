using GalsaNia.Core.Messages;
namespace GalsaNia.Core.Application
{
    #region Classes
    /// <summary>
    /// Message sent when need to de initialize the application
    /// </summary>
    public class DeInitializeApplicationMessage : MessageBase
    {
        public DeInitializeApplicationMessage(object sender)
            : base(sender)
        {

        }
    }

    /// <summary>
    /// Message sent when an object has been initialized
    /// </summary>
    public class InitializedMessage : MessageBase
    {
        /// <summary>
        /// Reference to the initialized object.
        /// </summary>
        public IInitializable InitializedObject;

        public InitializedMessage(object sender, IInitializable initialized)
            : base(sender)
        {
            InitializedObject = initialized;
        }
    }

    /// <summary>
    /// Message to tell that all objects has been initialized
    /// </summary>
    public class AllInitializedMessage : MessageBase
    {
        public AllInitializedMessage(object sender)
            : base(sender)
        {

        }
    }
    #endregion
}
