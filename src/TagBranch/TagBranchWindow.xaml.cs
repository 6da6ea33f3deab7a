/*
 * Dialog for tagging a branch of pipes. It checks five offset texts and the tag type, then stores
 * the four tag offsets and tag name where PipeDim keeps them, along with a vertical offset and the
 * reverse flag. It then computes per-pipe data relative to the reference pipe and passes that data
 * and the spot elevation to TagBranchGen. Invalid input shows an error and keeps the window open;
 * success closes it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using SELMEMEX.zajednicki;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;

namespace SELMEMEX.TagBranch
{
    /// <summary>
    /// Interaction logic for TagBranchWindow.xaml
    /// </summary>
    public partial class TagBranchWindow : Window
    {
        public UIApplication _uiapp { get; }
        public UIDocument _uidoc { get; }
        public Document _doc { get; }
        public View _view { get; }
        public List<Pipe> _pipes { get; }
        public Pipe _referencePipe { get; }
        public SpotDimension _spotDimension { get; }

        public TagBranchWindow(UIApplication uiapp, UIDocument uidoc, Document doc, View view, List<Pipe> pipes, Pipe referencePipe, SpotDimension spotDimension)
        {
            _uiapp = uiapp;
            _uidoc = uidoc;
            _doc = doc;
            _view = view;
            _pipes = pipes;
            _referencePipe = referencePipe;
            _spotDimension = spotDimension;
            InitializeComponent();
            // Revit je vlasnik prozora, prozor se centrira na Revit
            new WindowInteropHelper(this).Owner = _uiapp.MainWindowHandle;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private void ApplyTags(object sender, RoutedEventArgs e)
        {
            FamilySymbol tag = pipeTag.SelectedItem as FamilySymbol;
            // The vertical offset is checked together with the four tag offsets, so all five must
            // be valid lengths before anything is saved.
            string[] unosi = { leftxoffset.Text, leftyoffset.Text, rightxoffset.Text, rightyoffset.Text, verticaloffset.Text };
            // Without a tag type or with a text that is no length the window stays open.
            if (tag == null || !unosi.All(unos => Konverzija.UnosDobar(unos, _doc)))
            {
                TaskDialog.Show("Error", "Choose a pipe tag and enter lengths, try again.");
                return;
            }
            bool reverse = reverseOrder.IsChecked == true;

            // Send the values to a Document
            ExtStorage.SavePipeTagOffset(_doc, leftxoffset.Text, leftyoffset.Text, rightxoffset.Text, rightyoffset.Text, tag.Name);
            ExtStorage.SaveGroupTagData(_doc, verticaloffset.Text, reverse);

            // Pipe data is computed only after the input passed the checks. The list and the
            // reverse flag go to the generator together, with the right offsets ahead of the left
            // ones.
            List<TagBranchGen.PipeTagDataDistance> pipeList = TagBranchGen.PipesTagData(_doc, _view, _pipes, _referencePipe);
            TagBranchGen.BranchTagGenerator(_doc, _uiapp, _view, pipeList, _spotDimension, tag,
                                            Konverzija.KrajnjaVrednost(_doc, rightxoffset.Text),
                                            Konverzija.KrajnjaVrednost(_doc, rightyoffset.Text),
                                            Konverzija.KrajnjaVrednost(_doc, leftxoffset.Text),
                                            Konverzija.KrajnjaVrednost(_doc, leftyoffset.Text),
                                            reverse,
                                            Konverzija.KrajnjaVrednost(_doc, verticaloffset.Text));
            Close();
        }
    }
}
