// Stand-in for the maker's IXDEFEN.Dialogs library: the About window. It shows the product's name and version,
// read from the program's assembly (the maker's looks the installed product up by its MSI upgrade code), and
// the link to learn more.
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using IXDEFEN.Dialogs.ViewModels;

namespace IXDEFEN.Dialogs
{
	public class AboutWindow : Window
	{
		public AboutWindow()
		{
			Title = "About";
			SizeToContent = SizeToContent.WidthAndHeight;
			ResizeMode = ResizeMode.NoResize;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
			Owner = Application.Current?.MainWindow;

			var link = new Hyperlink(new Run());
			link.SetBinding(Hyperlink.NavigateUriProperty, nameof(AboutViewModel.LearnMoreUrl));
			((Run)link.Inlines.FirstInline).SetBinding(Run.TextProperty, nameof(AboutViewModel.LearnMoreUrlText));
			link.RequestNavigate += (sender, e) => Process.Start(e.Uri.AbsoluteUri);

			var panel = new StackPanel { Margin = new Thickness(24) };
			foreach (var property in new[] { nameof(AboutViewModel.ProductName), nameof(AboutViewModel.Version) })
			{
				var text = new TextBlock { Margin = new Thickness(0, 0, 0, 8) };
				text.SetBinding(TextBlock.TextProperty, property);
				panel.Children.Add(text);
			}
			panel.Children.Add(new TextBlock(link));
			Content = panel;
		}

		public string MsiUpgradeCode { get; set; }

		public string LearnMoreUrl { get; set; }

		public string LearnMoreUrlText { get; set; }

		public new bool? ShowDialog()
		{
			DataContext = new AboutViewModel(Assembly.GetEntryAssembly(), LearnMoreUrl, LearnMoreUrlText);
			return base.ShowDialog();
		}
	}
}

namespace IXDEFEN.Dialogs.ViewModels
{
	public class AboutViewModel
	{
		public AboutViewModel(Assembly product, string learnMoreUrl, string learnMoreUrlText)
		{
			ProductName = product.GetName().Name;
			Version = "Version " + product.GetName().Version;
			LearnMoreUrl = learnMoreUrl;
			LearnMoreUrlText = learnMoreUrlText;
		}

		public string ProductName { get; }
		public string Version { get; }
		public string LearnMoreUrl { get; }
		public string LearnMoreUrlText { get; }
	}
}
