/*
 * The static constructor points the common service locator at SimpleIoc and registers
 * MainViewModel before any lookup. Main then resolves the same registered instance each time it is
 * read.
 */
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

namespace WmpCreator.ViewModel
{
    public class ViewModelLocator
    {
        static ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            SimpleIoc.Default.Register<MainViewModel>();
        }

        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public static void Cleanup()
        {
        }
    }
}
