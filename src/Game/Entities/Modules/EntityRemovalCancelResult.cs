/*
 * Reports whether an entity may be removed and the reason to show if not; Empty is one shared
 * instance that always allows removal and gives null as its reason.
 */
namespace GalsaNia.Core.Game.Entities.Modules
{
    public abstract class EntityRemovalCancelResult
    {
        public static readonly EntityRemovalCancelResult Empty = new EmptyResult();

        public abstract bool CanEntityBeRemoved { get; }
        public abstract string ReasonDisplay { get; }

        private class EmptyResult : EntityRemovalCancelResult
        {
            public override bool CanEntityBeRemoved
            {
                get { return true; }
            }

            public override string ReasonDisplay
            {
                get { return null; }
            }
        }
    }
}
