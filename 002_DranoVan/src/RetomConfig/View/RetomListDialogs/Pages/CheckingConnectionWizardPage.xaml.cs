/*
 * Wizard page whose Device, Command and Status are registered as dependency properties, so XAML
 * bindings and styles can set them. The three CLR properties only wrap GetValue and SetValue, and
 * the constructor only loads the markup. No logic runs here; any checking of the connection would
 * have to be supplied through the bound Command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;

namespace DranoVan.RetomConfig.View.RetomListDialogs.Pages
{
   /// <summary>
   /// Interaction logic for CheckingConnectionWizardPage.xaml
   /// </summary>
   public partial class CheckingConnectionWizardPage : WizardPage
   {
      public static readonly DependencyProperty
         DeviceProperty = DependencyProperty.Register("Device", typeof(RetDriver.Info.Retom), typeof(CheckingConnectionWizardPage));

      public static readonly DependencyProperty
         CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(CheckingConnectionWizardPage));

      /// <summary>
      /// Typed Object, so any value can be bound to it without conversion.
      /// </summary>
      public static readonly DependencyProperty
       StatusProperty = DependencyProperty.Register("Status", typeof(Object), typeof(CheckingConnectionWizardPage));


      public RetDriver.Info.Retom Device
      {
         // WPF bindings set the dependency property directly and bypass these accessors, so logic
         // added here would not run for bound values.
         get { return (RetDriver.Info.Retom)GetValue(DeviceProperty); }
         set { SetValue(DeviceProperty, value); }
      }

      public ICommand Command
      {
         get { return (ICommand)GetValue(CommandProperty); }
         set { SetValue(CommandProperty, value); }
      }

      public Object Status
      {
         get { return GetValue(StatusProperty); }
         set { SetValue(StatusProperty, value); }
      }

      public CheckingConnectionWizardPage()
      {
         InitializeComponent();
      }
   }
}
