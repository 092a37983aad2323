using System.Windows;

namespace dorsato
{
    /// <summary>
    /// App
    /// </summary>
    public partial class App : System.Windows.Application {
    }
}
