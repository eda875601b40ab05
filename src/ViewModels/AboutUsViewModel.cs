/*
 * Declares a view model that derives from ViewModelBase and adds nothing: no fields, no
 * properties, no commands, and an empty constructor, so all behavior is inherited.
 */
using BRANOBEX.Models;
using BRANOBEX.Utilities;
using Newtonsoft.Json;
using Application = System.Windows.Application;
using System.IO;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using SystemWindows = System.Windows;
using Path = System.IO.Path;
using System.IO.Ports;
using System.Runtime.ExceptionServices;

namespace BRANOBEX.ViewModels
{
    public class AboutUsViewModel : ViewModelBase
    {
        public AboutUsViewModel()
        {
        }
    }
}
