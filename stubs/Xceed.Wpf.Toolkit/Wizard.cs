// Stand-in for the Xceed.Wpf.Toolkit wizard: a Wizard holding WizardPages, showing the current
// page, moving on by WizardCommands.NextPage and raising each page's Leave and Enter.
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Offers only NextPage in this stub, unlike Xceed's WizardCommands, which also hold
    /// PreviousPage, Finish, Cancel, Help and SelectPage.
    /// </summary>
    public static class WizardCommands
    {
        public static RoutedCommand NextPage { get; } = new RoutedCommand("NextPage", typeof(WizardCommands));
    }

    public class WizardPage : ContentControl
    {
        public static readonly RoutedEvent EnterEvent = EventManager.RegisterRoutedEvent(
            "Enter", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WizardPage));
        public static readonly RoutedEvent LeaveEvent = EventManager.RegisterRoutedEvent(
            "Leave", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WizardPage));

        public static readonly DependencyProperty NextPageProperty = DependencyProperty.Register(
            "NextPage", typeof(WizardPage), typeof(WizardPage));
        public static readonly DependencyProperty PreviousPageProperty = DependencyProperty.Register(
            "PreviousPage", typeof(WizardPage), typeof(WizardPage));
        /// <summary>
        /// Xceed's Wizard has its own CanSelectNextPage that a null page value falls back to; this
        /// stub's Wizard has none.
        /// </summary>
        public static readonly DependencyProperty CanSelectNextPageProperty = DependencyProperty.Register(
            "CanSelectNextPage", typeof(bool?), typeof(WizardPage), new PropertyMetadata(null, OnCanSelectNextPageChanged));

        public event RoutedEventHandler Enter
        {
            add { AddHandler(EnterEvent, value); }
            remove { RemoveHandler(EnterEvent, value); }
        }

        public event RoutedEventHandler Leave
        {
            add { AddHandler(LeaveEvent, value); }
            remove { RemoveHandler(LeaveEvent, value); }
        }

        public WizardPage NextPage
        {
            get { return (WizardPage)GetValue(NextPageProperty); }
            set { SetValue(NextPageProperty, value); }
        }

        public WizardPage PreviousPage
        {
            get { return (WizardPage)GetValue(PreviousPageProperty); }
            set { SetValue(PreviousPageProperty, value); }
        }

        /// <summary>
        /// null lets the wizard decide (a next page exists); false blocks the Next command.
        /// </summary>
        public bool? CanSelectNextPage
        {
            get { return (bool?)GetValue(CanSelectNextPageProperty); }
            set { SetValue(CanSelectNextPageProperty, value); }
        }

        private static void OnCanSelectNextPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }

    /// <summary>
    /// Draws no Back, Next, Finish or Cancel buttons and raises no Next, Previous, Finish or Cancel
    /// events, unlike Xceed's Wizard; pages change only by the NextPage command or by setting
    /// CurrentPage, and PreviousPage is never read.
    /// </summary>
    public class Wizard : ItemsControl
    {
        public static readonly DependencyProperty CurrentPageProperty = DependencyProperty.Register(
            "CurrentPage", typeof(WizardPage), typeof(Wizard), new PropertyMetadata(null, OnCurrentPageChanged));

        public WizardPage CurrentPage
        {
            get { return (WizardPage)GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }

        public Wizard()
        {
            CommandBindings.Add(new CommandBinding(WizardCommands.NextPage, (s, e) => CurrentPage = GetNextPage(),
                (s, e) => e.CanExecute = CurrentPage != null && CurrentPage.CanSelectNextPage != false && GetNextPage() != null));
        }

        private WizardPage GetNextPage()
        {
            if (CurrentPage == null) return null;
            if (CurrentPage.NextPage != null) return CurrentPage.NextPage;
            int index = Items.IndexOf(CurrentPage);
            return index >= 0 && index + 1 < Items.Count ? Items[index + 1] as WizardPage : null;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (CurrentPage == null || !Items.Contains(CurrentPage))
                CurrentPage = Items.OfType<WizardPage>().FirstOrDefault();
            else
                ShowCurrentPage();
        }

        private static void OnCurrentPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var wizard = (Wizard)d;
            (e.OldValue as WizardPage)?.RaiseEvent(new RoutedEventArgs(WizardPage.LeaveEvent));
            var page = e.NewValue as WizardPage;
            // A page reached by GoPage may not be among the items yet.
            if (page != null && !wizard.Items.Contains(page))
                wizard.Items.Add(page);
            wizard.ShowCurrentPage();
            page?.RaiseEvent(new RoutedEventArgs(WizardPage.EnterEvent));
        }

        private void ShowCurrentPage()
        {
            foreach (var page in Items.OfType<WizardPage>())
                page.Visibility = page == CurrentPage ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
