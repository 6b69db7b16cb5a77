namespace WelnoLin.DependencyServices
{
    // A short message shown by the platform (DependencyService).
    public interface Toast
    {
        void Show(string message);
    }
}
