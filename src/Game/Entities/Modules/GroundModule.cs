/*
 * Holds an entity's ground material and transition material names; the constructor increments a
 * static live-instance counter and the finalizer decrements it.
 */
namespace GalsaNia.Core.Game.Entities.Modules
{
    public class GroundModule : IGameEntityModule
    {
        public static int InstanceCount = 0;

        public GameEntity Owner
        {
            get;
            set;
        }
        
        public string MaterialName
        {
            get;
            set;
        }

        public string TransitionMaterialName
        {
            get;
            set;
        }

        public GroundModule()
        {
            InstanceCount++;
        }

        ~GroundModule()
        {
            InstanceCount--;
        }
    }
}
