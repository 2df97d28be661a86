// Stand-in for Caliburn.Micro (not served here): property change notification, screens and conductors.
// UI-thread work goes through Execute, which runs it inline, one action at a time, until the WPF start hands
// it the dispatcher, so view-model code runs without WPF.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
	public static class Execute
	{
		private static readonly object UIThread = new object();

		/// <summary>Runs an action on the UI thread; set by the WPF start. Until then actions run inline, one at a
		/// time, as they would on a UI thread.</summary>
		public static Action<Action> Dispatcher { get; set; } = action =>
		{
			lock (UIThread)
				action();
		};

		public static void OnUIThread(Action action) => Dispatcher(action);
	}

	public class PropertyChangedBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public virtual void NotifyOfPropertyChange([CallerMemberName] string propertyName = null) =>
			OnUIThread(() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)));

		public virtual bool Set<T>(ref T oldValue, T newValue, [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(oldValue, newValue))
				return false;

			oldValue = newValue;
			NotifyOfPropertyChange(propertyName);
			return true;
		}

		public virtual void OnUIThread(Action action) => Execute.OnUIThread(action);
	}

	public class DeactivationEventArgs : EventArgs
	{
		public bool WasClosed { get; set; }
	}

	public class Screen : PropertyChangedBase
	{
		private bool _isInitialized;

		public bool IsActive { get; private set; }


		/// <summary>Raised when the screen is deactivated; WasClosed when it was closed (TryCloseAsync).</summary>
		public event EventHandler<DeactivationEventArgs> Deactivated;

		public async Task ActivateAsync(CancellationToken cancellationToken = default)
		{
			if (IsActive)
				return;

			if (!_isInitialized)
			{
				_isInitialized = true;
				await OnInitializeAsync(cancellationToken);
			}

			IsActive = true;
			await OnActivateAsync(cancellationToken);
		}

		public Task DeactivateAsync(bool close)
		{
			IsActive = false;
			Deactivated?.Invoke(this, new DeactivationEventArgs { WasClosed = close });
			return Task.CompletedTask;
		}

		public virtual Task TryCloseAsync(bool? dialogResult = null) => DeactivateAsync(true);

		protected virtual Task OnInitializeAsync(CancellationToken cancellationToken) => Task.CompletedTask;

		protected virtual Task OnActivateAsync(CancellationToken cancellationToken) => Task.CompletedTask;

		protected virtual void OnViewLoaded(object view)
		{
		}

		internal void ViewLoaded(object view) => OnViewLoaded(view);
	}

	public class Conductor<T> where T : class
	{
		public class Collection
		{
			/// <summary>Conducts its items, one active at a time.</summary>
			public class OneActive : Screen
			{
				private T _activeItem;

				public T ActiveItem
				{
					get => _activeItem;
					private set => Set(ref _activeItem, value);
				}

				public async Task ActivateItemAsync(T item, CancellationToken cancellationToken = default)
				{
					if (ActiveItem is Screen previous && !ReferenceEquals(previous, item))
						await previous.DeactivateAsync(false);

					ActiveItem = item;

					if (IsActive && item is Screen screen)
						await screen.ActivateAsync(cancellationToken);
				}

				protected override async Task OnActivateAsync(CancellationToken cancellationToken)
				{
					if (ActiveItem is Screen screen)
						await screen.ActivateAsync(cancellationToken);
				}
			}
		}
	}

	public class BindableCollection<T> : ObservableCollection<T>
	{
		public void AddRange(IEnumerable<T> items)
		{
			foreach (var item in items)
				Add(item);
		}
	}
}
