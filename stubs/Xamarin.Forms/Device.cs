// Stand-in for Xamarin.Forms (not served here): Device with a main-thread queue that the host runs, Command,
// DependencyService (incl. [assembly: Dependency]) and MessagingCenter.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Input;

namespace Xamarin.Forms
{
	public static class Device
	{
		public const string iOS = "iOS";
		public const string Android = "Android";
		public const string UWP = "UWP";

		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		static int mainThreadId = -1;

		public static string RuntimePlatform => Android;

		/// <summary>Puts the action in the main-thread queue (run by the host through RunPending).</summary>
		public static void BeginInvokeOnMainThread(Action action) => queue.Add(action);

		/// <summary>True when called off the thread that runs the queue.</summary>
		public static bool IsInvokeRequired => mainThreadId != -1 && Thread.CurrentThread.ManagedThreadId != mainThreadId;

		/// <summary>Host hook: runs queued actions on the calling thread (the main thread from now on), waiting up to
		/// waitMilliseconds for the first one; returns whether any ran.</summary>
		public static bool RunPending(int waitMilliseconds = 0)
		{
			mainThreadId = Thread.CurrentThread.ManagedThreadId;
			if (!queue.TryTake(out var action, waitMilliseconds))
				return false;
			action();
			while (queue.TryTake(out action))
				action();
			return true;
		}

		/// <summary>Host hook: a synchronization context whose Post enqueues into the main-thread queue.</summary>
		public static SynchronizationContext MainThreadContext { get; } = new MainThreadSynchronizationContext();

		/// <summary>Runs now on the main thread (or when no main thread is known yet), else enqueues.</summary>
		internal static void Run(Action action)
		{
			if (IsInvokeRequired)
				BeginInvokeOnMainThread(action);
			else
				action();
		}

		public static double GetNamedSize(NamedSize size, Type targetElementType)
		{
			switch (size)
			{
				case NamedSize.Micro: return 10;
				case NamedSize.Small: return 14;
				case NamedSize.Medium: return 17;
				case NamedSize.Large: return 22;
				case NamedSize.Header: return 96;
				case NamedSize.Title: return 24;
				case NamedSize.Subtitle: return 16;
				case NamedSize.Caption: return 12;
				default: return 14;
			}
		}

		sealed class MainThreadSynchronizationContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => BeginInvokeOnMainThread(() => d(state));

			public override void Send(SendOrPostCallback d, object state)
			{
				if (!IsInvokeRequired)
				{
					d(state);
					return;
				}
				using (var done = new ManualResetEventSlim())
				{
					BeginInvokeOnMainThread(() => { try { d(state); } finally { done.Set(); } });
					done.Wait();
				}
			}

			public override SynchronizationContext CreateCopy() => this;
		}
	}

	public class Command : ICommand
	{
		readonly Action<object> execute;
		readonly Func<object, bool> canExecute;

		public Command(Action<object> execute)
		{
			this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
		}

		public Command(Action execute) : this(execute == null ? null : new Action<object>(o => execute()))
		{
		}

		public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute)
		{
			this.canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
		}

		public Command(Action execute, Func<bool> canExecute) : this(execute)
		{
			if (canExecute == null)
				throw new ArgumentNullException(nameof(canExecute));
			this.canExecute = o => canExecute();
		}

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter);

		public void Execute(object parameter) => execute(parameter);

		public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
	}

	public sealed class Command<T> : Command
	{
		public Command(Action<T> execute) : base(o => execute((T)o))
		{
		}

		public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => execute((T)o), o => o is T || o == null ? canExecute((T)o) : false)
		{
		}
	}

	public enum DependencyFetchTarget { GlobalInstance, NewInstance }

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public class DependencyAttribute : Attribute
	{
		public DependencyAttribute(Type implementorType)
		{
			Implementor = implementorType;
		}

		internal Type Implementor { get; }
	}

	public static class DependencyService
	{
		static readonly object gate = new object();
		static readonly List<Type> implementors = new List<Type>();
		static readonly Dictionary<Type, Type> registered = new Dictionary<Type, Type>();
		static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
		static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();

		public static void Register<T>() where T : class
		{
			lock (gate)
			{
				registered[typeof(T)] = typeof(T);
				implementors.Insert(0, typeof(T));
			}
		}

		public static void Register<TInterface, TImplementation>() where TInterface : class where TImplementation : class, TInterface
		{
			lock (gate)
				registered[typeof(TInterface)] = typeof(TImplementation);
		}

		/// <summary>The one global instance (or a new one) of what implements T: registered, or named by [assembly: Dependency]
		/// in a loaded assembly; null when nothing implements it.</summary>
		public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
		{
			lock (gate)
			{
				var type = Find(typeof(T));
				if (type == null)
					return null;
				if (fetchTarget == DependencyFetchTarget.GlobalInstance && instances.TryGetValue(type, out var existing))
					return (T)existing;
				var instance = Activator.CreateInstance(type, true);
				if (fetchTarget == DependencyFetchTarget.GlobalInstance)
					instances[type] = instance;
				return (T)instance;
			}
		}

		static Type Find(Type service)
		{
			if (registered.TryGetValue(service, out var type))
				return type;
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (!scanned.Add(assembly) || assembly.IsDynamic)
					continue;
				foreach (var attribute in assembly.GetCustomAttributes<DependencyAttribute>())
					implementors.Add(attribute.Implementor);
			}
			type = implementors.FirstOrDefault(t => service.IsAssignableFrom(t));
			if (type != null)
				registered[service] = type;
			return type;
		}
	}

	/// <summary>Nothing subscribes in the app: a message is sent to no one.</summary>
	public static class MessagingCenter
	{
		public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
		{
		}
	}
}
