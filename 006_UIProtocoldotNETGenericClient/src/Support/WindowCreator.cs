using System.Threading;

namespace UIProtocol.dotNET.GenericClient.Support
{
    /// <summary>
    /// Builds Window1 on its own STA thread, which WPF requires for creating windows.
    /// </summary>
    public class WindowCreator
    {
        private Window1 _window;

        public WindowCreator()
        {
            startCreation();
        }

        private void startCreation()
        {
            Thread t = new Thread(new ThreadStart(CreateWindowJob));
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // Join blocks the constructor until the window exists, so Window is set once
            // construction returns.
            t.Join();
        }

        private void CreateWindowJob()
        {
            _window = new Window1(false);
        }

        public Window1 Window
        {
            get { return _window; }
        }
    }
}
