/*
 * Passes a ViewContext and password changes from the view to the LoginViewModel held in
 * DataContext. Both paths cast DataContext directly, so it must be a LoginViewModel before a
 * context is set or a password is typed.
 */
using LorleRix.Model;
using LorleRix.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace LorleRix.Views {
    /// <summary>
    /// Interaction logic for LoginControl.xaml
    /// </summary>
    public partial class LoginControl : UserControl {

        /// <summary>
        /// Registered with a null default and a change callback, so only assigning a different
        /// context reaches the view model.
        /// </summary>
        public static readonly DependencyProperty ViewContextProperty = DependencyProperty.Register("ViewContext", 
            typeof(ViewContext), typeof(LoginControl), 
            new PropertyMetadata(null, viewContextChanged));

        public ViewContext ViewContext {
            get {
                return (ViewContext)GetValue(ViewContextProperty);
            }
            set {
                SetValue(ViewContextProperty, value);
            }
        }

        private static void viewContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (e.NewValue != e.OldValue)
                (d as LoginControl).updateViewModelViewContext(e.NewValue as ViewContext);
        }

        /// <summary>
        /// A cleared context arrives here as null and is assigned unchanged.
        /// </summary>
        private void updateViewModelViewContext(ViewContext viewContext) {
            ((LoginViewModel)DataContext).ViewContext = viewContext;
        }

        public LoginControl() {
            InitializeComponent();
        }

        /// <summary>
        /// PasswordBox.Password cannot be bound, so each change hands the box to the view model.
        /// </summary>
        private void passwordText_PasswordChanged(object sender, RoutedEventArgs e) {
            ((LoginViewModel)DataContext).PasswordChangedCommand.Execute(passwordText);
        }
    }
}
