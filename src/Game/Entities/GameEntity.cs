using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GalsaNia.Core.Game.Entities.Modules;

namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// A GameEntity is the core element of the module system. It's empty and serves only to guide modules to other interesting
    /// modules. Modules can be any kind of class, but most of the time should implement <see cref="IGameEntityModule" />,
    /// which just holds the reference to the GameEntity in order to have access to other modules on the entity.
    /// </summary>
    public class GameEntity : IDisposable
    {
        public static int InstanceCount; // just for debugging purposes to see how many instances we have if any...
        private readonly List<object> _modules = new List<object>();

        [NonSerialized]
        private bool _disposed;
        private IEntityManager _entityManager = new NullEntityManager();
        private GameEntityState _currentState = GameEntityState.Undefined;

        public ISpatialModule Spatial { get; set; }
        public SpriteRenderModule Renderer { get; set; }

        public IEntityManager EntityManager
        {
            get { return _entityManager; }
            set
            {
                var oldManager = _entityManager;
                _entityManager = value ?? new NullEntityManager();

                foreach (var listener in _modules.OfType<IGameEntityManagerListener>())
                    listener.OnNewEntityManager(oldManager);
            }
        }

        public GameEntityState CurrentState
        {
            get { return _currentState; }
            set
            {
                var oldState = _currentState;
                _currentState = value;

                foreach (var listener in _modules.OfType<IGameEntityStateListener>())
                    listener.OnEntityStateChanged(oldState, _currentState);
            }
        }

        public GameEntity()
        {
            Interlocked.Increment(ref InstanceCount);
        }

        public void AddModule(object module)
        {
            if (module is IGameEntityModule)
                (module as IGameEntityModule).Owner = this;
            _modules.Add(module);
        }

        /// <summary>
        /// Check whether the GameEntity contains a module of the passed type.
        /// </summary>
        /// <param name="t">Type of the module to search</param>
        public bool HasModule(Type t)
        {
            foreach (var m in _modules)
            {
                if (t.IsInstanceOfType(m))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Check whether the entity contains a module of the passed type.
        /// </summary>
        /// <typeparam name="T">Type of the module to search</typeparam>
        public bool HasModule<T>()
        {
            return HasModule(typeof(T));
        }

        public IEnumerable<T> GetModules<T>()
        {
            return _modules.OfType<T>();
        }

        /// <summary>
        /// Access a module that belongs to this entity.
        /// </summary>
        /// <typeparam name="T">Type of module</typeparam>
        /// <returns>The first matching module, or the default value if none is found.</returns>
        public T GetModule<T>()
        {
            foreach (var module in _modules)
            {
                if (typeof(T).IsInstanceOfType(module))
                    return (T)module;
            }
            return default(T);
        }

        /// <summary>
        /// Dispose must always be explicitly called because game entities are serialized. Otherwise it would dispose the graphic resources that are never allocate,
        /// even if we're about to save the game in its entirety... So only consumers that really care about "having a say" will be disposed, such as a sound module,
        /// a GameController
        /// a SpriteController, etc.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool explicitCall)
        {
            if (_disposed)
                return;

            if (explicitCall)
            {
                foreach (var disposable in _modules.OfType<IDisposable>())
                    disposable.Dispose();

                foreach (var module in _modules.OfType<IGameEntityModule>())
                    module.Owner = null;

                _modules.Clear();

                EntityManager = null;
                Renderer = null;
                Spatial = null;
            }

            _disposed = true;
        }

        ~GameEntity()
        {
            Interlocked.Decrement(ref InstanceCount);
            Dispose(false);
        }

        /// <summary>
        /// Creates a stub IEntitiymanager.
        /// </summary>
        private class NullEntityManager : IEntityManager
        {
			public void AddEntity( GameEntity ent )
			{
			}

			public IEnumerable<GameEntity> GetEntitiesOfRendererLayer( string layer )
			{
				return Enumerable.Empty<GameEntity>();
			}

			public IEnumerable<GameEntity> GetEntities()
			{
				return Enumerable.Empty<GameEntity>();
			}

			public void AddEntities( IEnumerable<GameEntity> entities, string layer )
			{
			}

			public void RemoveEntities( IEnumerable<GameEntity> entities )
			{
			}

			public void RemoveAllEntities()
			{
			}

            public IEnumerable<GameEntity> GetEntitiesOfType(GameEntityType type)
            {
                return GetEntities();
            }

            public GameEntity GetGroundEntity(Cell cell)
            {
	            return null;
	        }

            public IEnumerable<GameEntity> GetNonGroundEntitiesAt(Cell cell, bool ignoreAgents = false)
            {
	            return GetEntities();
            }

            public IEnumerable<GameEntity> GetLayerEntitiesAt(Cell cell, string layerName)
            {
	            return GetEntities();
            }

            public void RemoveEntity(GameEntity entity)
            {
            }



            public void Dispose()
            {
                
            }

            public void AddStaticEntity(GameEntity entity)
            {
                
            }

            public void RemoveStaticEntity(GameEntity entity)
            {
                
            }


            public IEnumerable<GameEntity> GetStaticEntities()
            {
                return Enumerable.Empty<GameEntity>();
            }
        }
    }
}
