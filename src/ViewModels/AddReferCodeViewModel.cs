/*
 * Empty ViewModelBase subclass; it declares no members beyond a constructor that does nothing.
 */
using Newtonsoft.Json;
using Application = System.Windows.Application;
using System.IO;
using System.Windows;
using BRANOBEX.Models;
using BRANOBEX.Utilities;

namespace BRANOBEX.ViewModels
{
    public class AddReferCodeViewModel : ViewModelBase
    {
        public AddReferCodeViewModel()
        {
        }
    }
}
