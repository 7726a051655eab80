/*
 * Keeps a list of registrations, each pairing a service type and an optional string key with a
 * factory delegate that takes the container. Every Register method goes through RegisterHandler,
 * which reuses an existing entry for the same type and key, so registering twice replaces the
 * earlier factory. GetService finds the entry and runs its factory. Per-request and singleton
 * factories build the implementation by reflection and resolve each constructor parameter through
 * the same lookup, so dependencies resolve recursively. InjectDependencies fills an existing
 * object's interface-typed properties the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GalsaNia.Core.Service
{
	public class ServiceManager : IServiceLocator, IDependencyInjector
	{		
		private static readonly Type delegateType = typeof(Delegate);
		private static readonly Type enumerableType = typeof(System.Collections.IEnumerable);
		
		private readonly List<ContainerEntry> entries;
		
		/// <summary>
		/// Handlers run after every instance the container builds itself; objects given to
		/// RegisterInstance never raise it.
		/// </summary>
		private Action<object> ActivatedInvoker;

		public event Action<object> Activated
		{
			add { ActivatedInvoker += value; }
			remove { ActivatedInvoker -= value; }
		}
		
		public ServiceManager()
		{
			this.entries = new List<ContainerEntry>();
		}
		
		public ServiceManager(IServiceLocatorConfig config)
		{
			this.entries = new List<ContainerEntry>();
			
			if (config != null) 
				config.ConfigureServiceLocator(this);
		}
		
		public void RegisterInstance<T>(string key, T implementation)
		{
			RegisterHandler<T>(key, container => implementation);
		}

		public void RegisterPerRequest<TService, TImplementation>(string key) where TImplementation : TService
		{
			RegisterHandler<TService>(key, container => container.BuildInstance(typeof(TImplementation)));
		}

		public void RegisterSingleton<TService, TImplementation>(string key) where TImplementation : TService
		{			
			// The closure captures this variable, so the implementation is built on the first
			// request and that same object is returned afterwards; each registration has its own
			// variable.
			object singleton = null;		
			RegisterHandler<TService>(
				key, 
				container => singleton ?? (singleton = container.BuildInstance(typeof(TImplementation))));
		}

		public void RegisterAlias<TService, TImplementation>(string key)
		{
			// Resolves the other type with a null key on every request, so the alias keeps
			// whatever lifetime that type was registered with.
			RegisterHandler<TService>(key, container => container.GetInstance(typeof(TImplementation), null));
		}
		
		private void RegisterHandler<T>(string key, Func<ServiceManager, object> handler)
		{
			this.GetOrCreateEntry(typeof(T), key).FactoryMethod = handler;
		}
		
		private object GetInstance(Type service, string key)
		{
			ContainerEntry entry = GetEntry(service, key);
			return entry != null ? entry.FactoryMethod(this) : null;
		}

		public bool HasService(Type service, string key)
		{
			return null != GetEntry(service,key);
		}

		public bool HasService(string key)
		{
			return HasService(null, key);
		}

		public bool HasService<T>()
		{
			return HasService<T>(null);
		}

		public bool HasService<T>(string key)
		{
			return HasService(typeof(T), key);
		}

		public T GetService<T>()
		{
			return GetService<T>(null);
		}

		public T GetService<T>(string key)
		{
			return (T) GetInstance(typeof(T), key);
		}

		public void InjectDependencies(object instance)
		{
			BuildUp(instance);
		}

		private void BuildUp(object instance)
		{
			// Only public properties that have both accessors and an interface type are filled; a
			// property whose type has no registration keeps its current value.
			IEnumerable<PropertyInfo> properties = instance.GetType().GetProperties()
				.Where(property => property.CanRead && property.CanWrite && property.PropertyType.IsInterface);

			foreach (var property in properties)
			{
				var propertyValue = GetInstance(property.PropertyType, null);
				if (propertyValue != null)
				{
					property.SetValue(instance, propertyValue, null);
				}
			}
		}

		private ContainerEntry GetOrCreateEntry(Type service, string key)
		{
			ContainerEntry entry = this.entries.FirstOrDefault(x => x.Service == service && x.Key == key);
			if (entry == null)
			{
				entry = new ContainerEntry { Service = service, Key = key };
				this.entries.Add(entry);
			}
			return entry;
		}
		
		private ContainerEntry GetEntry(Type service, string key)
		{			
			// With no type, the first entry with a matching key wins, whatever its type. With no
			// key, an unkeyed entry is preferred, otherwise the first keyed one of that type.
			// Example: with ILog registered only under key "file", GetService<ILog>() still
			// returns that entry.
			if (service == null)
			{
				return this.entries.FirstOrDefault(x => x.Key == key);
			}
			if (key == null)
			{
				return this.entries.FirstOrDefault(x => x.Service == service && x.Key == null) ??
					   this.entries.FirstOrDefault(x => x.Service == service);
			}
			return this.entries.FirstOrDefault(x => x.Service == service && x.Key == key);
		}

		private object BuildInstance(Type type)
		{
			return ActivateInstance(type, DetermineConstructorArgs(type));
		}

		private T BuildInstance<T>()
		{
			return (T)BuildInstance(typeof(T));
		}

		protected virtual object ActivateInstance(Type type, object[] args)
		{			
			object instance = args.Length > 0 ? Activator.CreateInstance(type, args) : Activator.CreateInstance(type);
			if (ActivatedInvoker != null) 
				ActivatedInvoker(instance);			
			return instance;
		}
		
		private object[] DetermineConstructorArgs(Type implementation)
		{
			List<object> arguments = new List<object>();
			
			ConstructorInfo constructor = SelectEligibleConstructor(implementation);
			// Every parameter is resolved by type with a null key, and an unregistered parameter
			// type is passed as null. A type with no public constructor gets no arguments.
			if (constructor != null)			
				arguments.AddRange(
					from info in constructor.GetParameters()
					select GetInstance(info.ParameterType, null));
			
			return arguments.ToArray();
		}

		private static ConstructorInfo SelectEligibleConstructor(Type type)
		{
			// Picks the public constructor with the most parameters; on a tie, whichever
			// GetConstructors lists first wins.
			return (from c in type.GetConstructors() orderby c.GetParameters().Length descending select c).FirstOrDefault();
		}

		private class ContainerEntry
		{
			public string Key;
			public Func<ServiceManager, object> FactoryMethod;
			public Type Service;
		}

		private class FactoryFactory<T>
		{
			public Func<T> Create(ServiceManager container)
			{
				return () => (T) container.GetInstance(typeof (T), null);
			}
		}
	}
}
