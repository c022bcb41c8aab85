/*
 * Defines the WPF application class, which holds a semaphore field and a flag beside an empty
 * constructor.
 */
using System.Threading;
using System.Windows;

namespace TransformNotifier
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        readonly Semaphore singleInstanceWatcher_;
        readonly bool createdNew_;
        public App()
        {
        }
    }
}
