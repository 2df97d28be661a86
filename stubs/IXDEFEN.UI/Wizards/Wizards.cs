// Stand-in for the maker's IXDEFEN.Wizards library: a wizard window that pages through IPage view models.
// Each page shown gets Initialize(context), then its context's Activated; the context's navigator holds the
// page's own Back, Finish and Cancel elements. Invoking an element raises Invoking (cancellable), then
// Invoked, then does its work: Back returns to the page before, Finish goes on to the next of Pages ("Next")
// or closes the wizard on the last, Cancel closes it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using IXDEFEN.Wizards.ViewModels;

namespace IXDEFEN.Wizards
{
	public interface IPage
	{
		void Initialize(IPageContext context);
	}

	public interface IPageContext
	{
		Navigator Navigator { get; }

		event EventHandler Activated;
	}

	public enum NavigationElementState
	{
		Invisible,
		/// <summary>Shown, but not enabled.</summary>
		Visible,
		Enabled,
	}

	public class NavigationElement : PropertyChangedBase
	{
		private readonly Action _action;
		private string _text;
		private NavigationElementState _state;

		internal NavigationElement(string text, NavigationElementState state, Action action)
		{
			_text = text;
			_state = state;
			_action = action;
		}

		public string Text
		{
			get => _text;
			set => Set(ref _text, value);
		}

		public NavigationElementState State
		{
			get => _state;
			set
			{
				if (Set(ref _state, value))
				{
					NotifyOfPropertyChange(nameof(IsVisible));
					NotifyOfPropertyChange(nameof(IsEnabled));
				}
			}
		}

		public bool IsVisible => State != NavigationElementState.Invisible;

		public bool IsEnabled => State == NavigationElementState.Enabled;

		public event CancelEventHandler Invoking;

		public event EventHandler Invoked;

		public void Invoke()
		{
			var args = new CancelEventArgs();
			Invoking?.Invoke(this, args);
			if (args.Cancel)
				return;

			Invoked?.Invoke(this, EventArgs.Empty);
			_action();
		}
	}

	public class NavigationElements
	{
		internal NavigationElements(WizardWindowViewModel wizard, bool canGoBack, IPage nextPage)
		{
			Back = new NavigationElement("Back", canGoBack ? NavigationElementState.Enabled : NavigationElementState.Invisible, wizard.GoBack);
			Finish = nextPage != null
				? new NavigationElement("Next", NavigationElementState.Enabled, () => wizard.NavigateTo(nextPage))
				: new NavigationElement("Finish", NavigationElementState.Enabled, () => wizard.TryCloseAsync(true));
			Cancel = new NavigationElement("Cancel", NavigationElementState.Enabled, () => wizard.TryCloseAsync(false));
		}

		public NavigationElement Back { get; }
		public NavigationElement Finish { get; }
		public NavigationElement Cancel { get; }
	}

	public class Navigator
	{
		private readonly WizardWindowViewModel _wizard;

		internal Navigator(WizardWindowViewModel wizard, bool canGoBack, IPage nextPage)
		{
			_wizard = wizard;
			Elements = new NavigationElements(wizard, canGoBack, nextPage);
		}

		public NavigationElements Elements { get; }

		public void NavigateTo(IPage page) => _wizard.NavigateTo(page);
	}

	internal class PageContext : IPageContext
	{
		public PageContext(Navigator navigator)
		{
			Navigator = navigator;
		}

		public Navigator Navigator { get; }

		public event EventHandler Activated;

		public void RaiseActivated() => Activated?.Invoke(this, EventArgs.Empty);
	}
}

namespace IXDEFEN.Wizards.ViewModels
{
	public class WizardWindowViewModel : Screen
	{
		private readonly Stack<IPage> _history = new Stack<IPage>();
		private string _title;
		private bool _isBusy;
		private IPage _currentPage;
		private Navigator _navigator;

		public string Title
		{
			get => _title;
			set => Set(ref _title, value);
		}

		public List<IPage> Pages { get; } = new List<IPage>();

		public bool IsBusy
		{
			get => _isBusy;
			set => Set(ref _isBusy, value);
		}

		public IPage CurrentPage
		{
			get => _currentPage;
			private set => Set(ref _currentPage, value);
		}

		/// <summary>The current page's navigator, with its Back, Finish and Cancel elements.</summary>
		public Navigator Navigator
		{
			get => _navigator;
			private set => Set(ref _navigator, value);
		}

		protected override Task OnActivateAsync(CancellationToken cancellationToken)
		{
			if (CurrentPage == null && Pages.Count > 0)
				Show(Pages[0]);
			return Task.CompletedTask;
		}

		internal void NavigateTo(IPage page)
		{
			_history.Push(CurrentPage);
			Show(page);
		}

		internal void GoBack()
		{
			if (_history.Count > 0)
				Show(_history.Pop());
		}

		private void Show(IPage page)
		{
			var next = Pages.IndexOf(page) + 1;
			var context = new PageContext(new Navigator(this, _history.Count > 0, next > 0 && next < Pages.Count ? Pages[next] : null));
			page.Initialize(context);
			Navigator = context.Navigator;
			CurrentPage = page;
			context.RaiseActivated();
		}

		public void Back() => Navigator.Elements.Back.Invoke();

		public void Finish() => Navigator.Elements.Finish.Invoke();

		public void Cancel() => Navigator.Elements.Cancel.Invoke();
	}
}
