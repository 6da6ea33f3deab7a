/*
 * Dialog that checks the four offset texts and the chosen tag type. It stores them on the document
 * for the next run and then calls PipeDimGen to tag the spot elevations it was given, with the
 * offsets converted to lengths. Invalid input shows an error and leaves the window open; success
 * closes it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SELMEMEX.zajednicki;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;

namespace SELMEMEX.PipeDim
{
    /// <summary>
    /// Interaction logic for PipeDimWindow.xaml
    /// </summary>
    public partial class PipeDimWindow : Window
    {
        public UIApplication _uiapp { get; }
        public UIDocument _uidoc { get; }
        public Document _doc { get; }
        public View _view { get; }
        public List<SpotDimension> _spotDimensions { get; }

        public PipeDimWindow(UIApplication uiapp, UIDocument uidoc, Document doc, View view, List<SpotDimension> spotDimensions)
        {
            _uiapp = uiapp;
            _uidoc = uidoc;
            _doc = doc;
            _view = view;
            _spotDimensions = spotDimensions;
            InitializeComponent();
            // Revit je vlasnik prozora, prozor se centrira na Revit
            new WindowInteropHelper(this).Owner = _uiapp.MainWindowHandle;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private void ApplyTags(object sender, RoutedEventArgs e)
        {
            FamilySymbol tag = pipeTag.SelectedItem as FamilySymbol;
            string[] unosi = { leftxoffset.Text, leftyoffset.Text, rightxoffset.Text, rightyoffset.Text };
            // Without a tag type or with a text that is no length the window stays open.
            if (tag == null || !unosi.All(unos => Konverzija.UnosDobar(unos, _doc)))
            {
                TaskDialog.Show("Error", "Choose a pipe tag and enter lengths, try again.");
                return;
            }

            // Send the values to a Document
            ExtStorage.SavePipeTagOffset(_doc, leftxoffset.Text, leftyoffset.Text, rightxoffset.Text, rightyoffset.Text, tag.Name);

            // The generator takes the right offsets ahead of the left ones, the reverse of the
            // save order.
            PipeDimGen.PipeDimTagGenerator(_doc, _uiapp, _view, _spotDimensions, tag,
                                           Konverzija.KrajnjaVrednost(_doc, rightxoffset.Text),
                                           Konverzija.KrajnjaVrednost(_doc, rightyoffset.Text),
                                           Konverzija.KrajnjaVrednost(_doc, leftxoffset.Text),
                                           Konverzija.KrajnjaVrednost(_doc, leftyoffset.Text));
            Close();
        }
    }
}
