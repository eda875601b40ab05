/*
 * Declares a ViewModelBase subclass with only an empty constructor, so instances carry nothing
 * beyond what the base class provides and add no setup of their own.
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
    public class ChangeLanguageViewModel : ViewModelBase
    {
        public ChangeLanguageViewModel()
        {
        }
    }
}
