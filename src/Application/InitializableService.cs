/*
 * Lets a service initialize itself only after its dependencies have finished initializing.
 * Initialize first asks each dependency that is not yet initialized to initialize, then keeps a
 * list of those still not done. If that list is empty, the subclass's InitializeSelf runs at once.
 * Otherwise the service subscribes to InitializedMessage and crosses off each dependency as its
 * message arrives, calling InitializeSelf when none remain. DeInitialize calls DeInitializeSelf,
 * disposes every tracked subscription and clears the flags so Initialize can run again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;

namespace GalsaNia.Core.Application
{
    public abstract class InitializableService : IInitializable
    {
        /// <summary>
        /// Stays true from the first Initialize until DeInitialize, so repeated or re-entrant calls
        /// return early even while still waiting on dependencies.
        /// </summary>
        private bool _initializing;
        private List<IInitializable> _waitingForDependencies = new List<IInitializable>();
	    protected IMessageBus _bus;
	    private MessageSubscriptionToken _subscription;
	    private List<MessageSubscriptionToken> _tokens;

        public InitializableService(IMessageBus messageBus)
        {
	        _bus = messageBus;
        }

	    public virtual InitPriority Priority
	    {
		    get { return InitPriority.Init; }
	    }

	    public virtual void InitPhase(InitPriority phase)
	    {
		    
	    }

	    public bool IsInitialized
        {
            get { return IsInitializedSelf; }
        }

        protected virtual IEnumerable<IInitializable> Dependencies
        {
            get { return Enumerable.Empty<IInitializable>(); }
        }

        /// <summary>
        /// Only a subclass can set this to true; this class only resets it to false in
        /// DeInitialize.
        /// </summary>
        protected bool IsInitializedSelf { private get; set; }

        public void Initialize()
        {
            // Also stops recursion in a dependency cycle: if A depends on B and B on A, B's call
            // back into A returns here.
            if (_initializing || IsInitialized)
                return;
            _initializing = true;

            foreach (var dependency in Dependencies)
            {
                if(!dependency.IsInitialized)
                {
                    dependency.Initialize();
                }
            }
            // Dependencies is read again because some dependencies finish synchronously above, so
            // an override should return the same set each time.
            _waitingForDependencies = Dependencies.Where(d => !d.IsInitialized).ToList();
            if (_waitingForDependencies.Count > 0)
            {
	            // Replaces the bus given to the constructor, so ServiceLocator.Instance must be
	            // set before a service that has to wait is initialized.
	            _bus = ServiceLocator.Instance.GetService<IMessageBus>();
                _subscription = _bus.Subscribe<InitializedMessage>(OnComponentInitialized);
            }
            else {
                CheckInit();
            }
        }

        private void CheckInit()
        {
            if (_waitingForDependencies.Count <= 0)
            {
				if(_subscription != null) _subscription.Dispose();
                InitializeSelf();
            }

        }

        /// <summary>
        /// Messages about objects not in the waiting list are ignored.
        /// </summary>
        private void OnComponentInitialized(InitializedMessage msg)
        {
            if (_waitingForDependencies.Contains(msg.InitializedObject))
            {
				_waitingForDependencies.Remove(msg.InitializedObject);
                CheckInit();
            }
        }

        public void DeInitialize()
        {
            DeInitializeSelf();
	        CleanupSubscriptions();
            if (_subscription != null) _subscription.Dispose();
            IsInitializedSelf = false;
            _initializing = false;
        }

		/// <summary>
		/// Tokens added here are disposed in DeInitialize; the list is created on first use.
		/// </summary>
		protected void AddSubscribtionForCleanup(MessageSubscriptionToken token)
		{
			if (_tokens == null) _tokens = new List<MessageSubscriptionToken>();
			_tokens.Add(token);
		}

		private void CleanupSubscriptions()
		{
			if (_tokens != null)
			{
				foreach (var token in _tokens)
				{
					token.Dispose();
				}
				// Cleared so a later DeInitialize does not dispose the same tokens again.
				_tokens.Clear();
			}
		}

		protected abstract void InitializeSelf();

        protected abstract void DeInitializeSelf();
    }
}
