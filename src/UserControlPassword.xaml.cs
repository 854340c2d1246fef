/*
 * Wraps a PasswordBox with a bindable SecurePassword dependency property. When the box loses
 * focus, its secure password is copied into the property. Setting the property through its CLR
 * setter writes the value back into the box.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Controls;

namespace ClassEditor
{
    /// <summary>
    /// Interaction logic for UserControlPassword.xaml
    /// </summary>
    public partial class UserControlPassword : UserControl
    {
        #region passwordbox

        public static readonly DependencyProperty SecurePasswordProperty =
            DependencyProperty.Register(
                "SecurePassword", typeof(SecureString), typeof(UserControlPassword), new FrameworkPropertyMetadata(null));

        public SecureString SecurePassword
        {
            get { return (SecureString)GetValue(SecurePasswordProperty); }
            // Only this CLR setter does the write-back; values set by a binding or by SetValue go
            // straight to the dependency property and leave the box unchanged.
            set
            {
                SetValue(SecurePasswordProperty, value);

                // The secure string is copied into unmanaged memory to read it as text; null gives
                // a zero pointer and an empty box.
                var ptr = value == null ? IntPtr.Zero : Marshal.SecureStringToCoTaskMemUnicode(value);

                passwordBox.Password = value == null ? "" : Marshal.PtrToStringUni(ptr);
                
                // Once the box is filled, the unmanaged copy is zeroed and freed.
                if (ptr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeCoTaskMemUnicode(ptr);
                }
            }
        }

        #endregion

        public UserControlPassword()
        {
            InitializeComponent();
        }

        private void passwordBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SecurePassword = passwordBox.SecurePassword;
        }
    }
}
