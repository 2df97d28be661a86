// Stand-in for the maker's IXDEFEN.RocketApp library: the WPF application's start, its container and its
// background services.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using Caliburn.Micro;
using IXDEFEN.Core;

namespace IXDEFEN.RocketApp
{
	public enum SingletonAppScope
	{
		/// <summary>One instance per user session, held by a named mutex.</summary>
		Mutex,
	}

	/// <summary>Registers the class, as the given service type or itself, as one instance for the application.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class SingletonAttribute : Attribute
	{
		public SingletonAttribute(Type serviceType = null)
		{
			ServiceType = serviceType;
		}

		public Type ServiceType { get; }
	}

	/// <summary>Registers the class, as the given service type or itself, as a new instance for each request.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class PerRequestAttribute : Attribute
	{
		public PerRequestAttribute(Type serviceType = null)
		{
			ServiceType = serviceType;
		}

		public Type ServiceType { get; }
	}

	/// <summary>Creates registered services, injecting their constructor's parameters.</summary>
	public class Container
	{
		private readonly Dictionary<Type, Func<object>> _registrations = new Dictionary<Type, Func<object>>();

		public Container AddSingleton<TService, TImplementation>() where TImplementation : TService => AddSingleton(typeof(TService), typeof(TImplementation));

		public Container AddSingleton<TService>() => AddSingleton(typeof(TService), typeof(TService));

		public Container AddSingleton<TService>(Func<TService> factory)
		{
			var instance = new Lazy<object>(() => factory());
			_registrations[typeof(TService)] = () => instance.Value;
			return this;
		}

		public Container AddPerRequest<TService>() => AddPerRequest(typeof(TService), typeof(TService));

		internal Container AddSingleton(Type service, Type implementation)
		{
			var instance = new Lazy<object>(() => Create(implementation));
			_registrations[service] = () => instance.Value;
			return this;
		}

		internal Container AddPerRequest(Type service, Type implementation)
		{
			_registrations[service] = () => Create(implementation);
			return this;
		}

		public object Get(Type service) =>
			_registrations.TryGetValue(service, out var create) ? create() : throw new InvalidOperationException("Nothing is registered for " + service);

		private object Create(Type implementation)
		{
			var constructor = implementation.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
				.Where(c => !c.IsPrivate).OrderByDescending(c => c.GetParameters().Length).First();
			return constructor.Invoke(constructor.GetParameters().Select(p => Get(p.ParameterType)).ToArray());
		}
	}

	public class AssemblyCollection
	{
		internal List<Assembly> Assemblies { get; } = new List<Assembly>();

		public AssemblyCollection Add(Assembly assembly)
		{
			Assemblies.Add(assembly);
			return this;
		}
	}

	public class BackgroundServiceCollection
	{
		internal List<Type> Services { get; } = new List<Type>();

		public BackgroundServiceCollection Add<TService>()
		{
			Services.Add(typeof(TService));
			return this;
		}
	}

	public class Bootstrapper
	{
		private readonly Application _application;
		private readonly Container _container = new Container();
		private readonly AssemblyCollection _assemblies = new AssemblyCollection();
		private readonly BackgroundServiceCollection _backgroundServices = new BackgroundServiceCollection();
		private Mutex _singletonMutex;
		private bool _isSecondInstance;

		public Bootstrapper(Application application, StartupEventArgs e)
		{
			_application = application;
			_assemblies.Add(application.GetType().Assembly);
		}

		public Bootstrapper ConfigureSingletonApp(SingletonAppScope scope)
		{
			_singletonMutex = new Mutex(true, @"Local\" + _application.GetType().Assembly.GetName().Name, out var createdNew);
			_isSecondInstance = !createdNew;
			return this;
		}

		public Bootstrapper ConfigureContainer(Action<Container> configure)
		{
			configure(_container);
			return this;
		}

		public Bootstrapper ConfigureMvvmAssemblies(Action<AssemblyCollection> configure)
		{
			configure(_assemblies);
			return this;
		}

		public Bootstrapper ConfigureBackgroundServices(Action<BackgroundServiceCollection> configure)
		{
			configure(_backgroundServices);
			return this;
		}

		/// <summary>Starts the background services in order, then shows the root view model's view as the main window.</summary>
		public async void StartWithRootView<TRootViewModel>()
		{
			if (_isSecondInstance)
			{
				_application.Shutdown();
				return;
			}

			var dispatcher = _application.Dispatcher;
			Execute.Dispatcher = action =>
			{
				if (dispatcher.CheckAccess())
					action();
				else
					dispatcher.Invoke(action);
			};

			_container.AddSingleton<IWindowManager, WindowManager>().AddSingleton<IEventAggregator, EventAggregator>();
			foreach (var type in _assemblies.Assemblies.Distinct().SelectMany(a => a.GetTypes()))
			{
				if (type.GetCustomAttribute<SingletonAttribute>() is SingletonAttribute singleton)
					_container.AddSingleton(singleton.ServiceType ?? type, type);
				else if (type.GetCustomAttribute<PerRequestAttribute>() is PerRequestAttribute perRequest)
					_container.AddPerRequest(perRequest.ServiceType ?? type, type);
			}
			IoC.GetInstance = _container.Get;

			var services = _backgroundServices.Services.Select(_container.Get).ToList();
			services.OfType<IStartable>().ToList().ForEach(s => s.Start());
			_application.Exit += (sender, e) =>
			{
				services.OfType<IDisposable>().Reverse().ToList().ForEach(s => s.Dispose());
				_singletonMutex?.Dispose();
			};

			_application.ShutdownMode = ShutdownMode.OnMainWindowClose;
			await ((IWindowManager)_container.Get(typeof(IWindowManager))).ShowWindowAsync(_container.Get(typeof(TRootViewModel)));
		}
	}
}
