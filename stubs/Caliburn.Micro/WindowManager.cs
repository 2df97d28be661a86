// Stand-in for Caliburn.Micro (not served here): views located by name, and the WPF window manager.
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
	public interface IWindowManager
	{
		Task<bool?> ShowDialogAsync(object rootModel);

		Task ShowWindowAsync(object rootModel);
	}

	/// <summary>Finds and binds views: A.ViewModels.NameViewModel is shown by A.Views.NameView of the same assembly,
	/// or else by the view of its base class.
	/// A ContentControl with View.Model set shows that model through its view.</summary>
	public static class View
	{
		public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached("Model", typeof(object), typeof(View),
			new PropertyMetadata(null, (target, e) => ((ContentControl)target).Content = e.NewValue == null ? null : Create(e.NewValue)));

		public static object GetModel(DependencyObject target) => target.GetValue(ModelProperty);

		public static void SetModel(DependencyObject target, object value) => target.SetValue(ModelProperty, value);

		public static FrameworkElement Create(object model)
		{
			Type viewType = null;
			for (var modelType = model.GetType(); viewType == null && modelType != typeof(object); modelType = modelType.BaseType)
			{
				var viewName = modelType.FullName.Replace(".ViewModels.", ".Views.");
				viewType = modelType.Assembly.GetType(viewName.Substring(0, viewName.Length - "Model".Length));
			}
			if (viewType == null)
				throw new InvalidOperationException("No view found for " + model.GetType().FullName);

			var view = (FrameworkElement)Activator.CreateInstance(viewType);
			view.DataContext = model;
			BindButtons(view, model);
			if (model is Screen screen)
				view.Loaded += (sender, e) => screen.ViewLoaded(view);
			return view;
		}

		/// <summary>A Button named after a public method of the model without parameters calls that method.</summary>
		private static void BindButtons(DependencyObject element, object model)
		{
			// Only the button's Click is wired here: a Can-prefixed guard property of the model
			// does not enable or disable the button, unlike Caliburn.Micro's conventions.
			if (element is Button button && model.GetType().GetMethod(button.Name, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null) is MethodInfo method)
				button.Click += (sender, e) => method.Invoke(model, null);

			foreach (var child in LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>())
				BindButtons(child, model);
		}
	}

	public class WindowManager : IWindowManager
	{
		public async Task<bool?> ShowDialogAsync(object rootModel) => (await CreateWindowAsync(rootModel)).ShowDialog();

		public async Task ShowWindowAsync(object rootModel) => (await CreateWindowAsync(rootModel)).Show();

		private static async Task<Window> CreateWindowAsync(object rootModel)
		{
			var view = View.Create(rootModel);
			var window = view as Window ?? new Window
			{
				Content = view,
				SizeToContent = SizeToContent.WidthAndHeight,
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
			};
			window.Owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w != window);
			// The title binds to a Title property of the model here, whereas Caliburn.Micro binds
			// it to the DisplayName of a model that has one.
			if (rootModel.GetType().GetProperty("Title") != null)
				window.SetBinding(Window.TitleProperty, "Title");

			if (rootModel is Screen screen)
			{
				var closed = false;
				screen.Deactivated += (sender, e) =>
				{
					if (e.WasClosed && !closed)
						window.Dispatcher.Invoke(window.Close);
				};
				window.Closed += (sender, e) =>
				{
					closed = true;
					if (screen.IsActive)
						screen.DeactivateAsync(true);
				};
				await screen.ActivateAsync();
			}
			return window;
		}
	}
}
