/*
 * Plain holder for an entity's sprite name, render layer and state strings.
 */
namespace GalsaNia.Core.Game.Entities.Modules
{
    public class SpriteRenderModule
    {
        public string SpriteName;
        public string Layer;
        public string State;
    }
}
