using System.Threading;

namespace UIProtocol.dotNET.GenericClient.Support
{
    /// <summary>
    /// Builds Window1 on its own STA thread, which WPF requires for creating windows; the thread
    /// then runs the window's dispatcher, so callers use the window through Window.Dispatcher.
    /// </summary>
    public class WindowCreator
    {
        private Window1 _window;
        private readonly AutoResetEvent _windowCreated = new AutoResetEvent(false);

        public WindowCreator()
        {
            startCreation();
        }

        private void startCreation()
        {
            Thread thread = new Thread(new ThreadStart(CreateWindowJob));
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            // The wait blocks the constructor until the window exists, so Window is set once
            // construction returns; the thread stays on, running the window's dispatcher.
            _windowCreated.WaitOne();
        }

        private void CreateWindowJob()
        {
            _window = new Window1(false);
            _windowCreated.Set();
            System.Windows.Threading.Dispatcher.Run();
        }

        public Window1 Window
        {
            get { return _window; }
        }
    }
}
