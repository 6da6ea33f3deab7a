/*
 * Modal dialog for the distribute command. It keeps the document, view, reference pipe and
 * selected pipes it is given. On apply it checks the typed distance, saves the text through
 * ExtStorage, runs EvenlyDistributeGen.EvenlyDistribute and closes. Enter takes the same path by
 * raising a click on the apply button.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace SELMEMEX.EvenlyDistribute
{
    /// <summary>
    /// Interaction logic for EvenlyDistributeWindow.xaml
    /// </summary>
    public partial class EvenlyDistributeWindow : Window
    {
        public UIDocument _uidoc { get; }
        public Document _doc { get; }
        public UIApplication _uiapp { get; }
        public View _view { get; }
        public List<Pipe> _selectedPipes { get; }
        public Pipe _referentPipe { get; }

        public EvenlyDistributeWindow(UIApplication uiapp, UIDocument uidoc, Document doc, View view, List<Pipe> selectedPipes, Pipe referentPipe)
        {
            _uiapp = uiapp;
            _uidoc = uidoc;
            _doc = doc;
            _view = view;
            _selectedPipes = selectedPipes;
            _referentPipe = referentPipe;
            InitializeComponent();
            // Revit's main window becomes the owner, so the dialog opens centered over it.
            CenterToRevit(_uiapp);
        }

        private void ApplyDistance(object sender, RoutedEventArgs e)
        {
            double distance = 0;
            string distanceText = evenDistance.Text;
            // Both checks read the raw text. Invalid text skips the move and falls through to
            // Close. A valid zero returns early and leaves the dialog open for another value.
            bool proveraUnosa = zajednicki.Konverzija.UnosDobar(distanceText, _doc);
            distance = zajednicki.Konverzija.KrajnjaVrednost(_doc, distanceText);
            if (proveraUnosa)
            {
                if (distance == 0)
                {
                    return;
                }

                // Send the value to a Document
                zajednicki.ExtStorage.SaveEvenlyDistData(_doc, distanceText);

                // Send the value to the method that distributes the pipes

                EvenlyDistributeGen.EvenlyDistribute(_doc, _view, _selectedPipes, _referentPipe, distance);
            }

            Close();
        }

        public void CenterToRevit(UIApplication uiapp)
        {
            WindowInteropHelper helper = new WindowInteropHelper(this)
            {
                Owner = uiapp.MainWindowHandle
            };
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Raising Click runs the apply button's handler; Handled stops Enter from being
                // processed further.
                evanlyDistApply.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Button.ClickEvent));
                e.Handled = true;
            }
        }
    }
}
