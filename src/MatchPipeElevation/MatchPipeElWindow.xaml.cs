/*
 * Dialog that shows the reference pipe's top, centerline or bottom elevation as the matching radio
 * button is checked. Its button hands the chosen height and the reference level to
 * MatchPipeElevGenerator. The label shows formatted text, while the generator gets the raw
 * internal value of the same parameter. The window is owned by Revit's main window and opens
 * centred on it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using SELMEMEX.zajednicki;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using static Autodesk.Revit.DB.SpecTypeId;

namespace SELMEMEX.MatchPipeElevation
{
    public partial class MatchPipeElWindow : Window
    {

        public UIDocument _uidoc { get; }
        public Document _doc { get; }
        public UIApplication _uiapp { get; }
        public View _view { get; }
        public Pipe _referencePipe { get; }
        public List<Pipe> _selectedPipes { get; }
        public ElementId _levelId { get; }

        public MatchPipeElWindow(UIApplication uiapp, UIDocument uidoc, Document doc, View view, Pipe referencePipe, ElementId levelId)
        {
            _uiapp = uiapp;
            _uidoc = uidoc;
            _doc = doc;
            _view = view;
            _referencePipe = referencePipe;
            _levelId = levelId;
            InitializeComponent();
            CenterToRevit(_uiapp);
        }
        /// <summary>
        /// The reference pipe is read on each check, and AsValueString formats in the document's
        /// units, so with millimetres a top of 10 feet shows as 3048.
        /// </summary>
        private void topRadioChecked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            if (radioButton != null && radioButton.IsChecked == true)
            {
                string topString = _referencePipe.get_Parameter(BuiltInParameter.RBS_PIPE_TOP_ELEVATION).AsValueString();

                this.elLabel.Content = topString;
            }
        }
        private void centerlineRadioChecked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            if (radioButton != null && radioButton.IsChecked == true)
            {
                string clString = _referencePipe.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM).AsValueString();

                this.elLabel.Content = clString;
            }
        }
        private void bopRadioChecked(object sender, RoutedEventArgs e)
        {
            string bopString = _referencePipe.get_Parameter(BuiltInParameter.RBS_PIPE_BOTTOM_ELEVATION).AsValueString();

            this.elLabel.Content = bopString;
        }
        //centralizacija svih UI maticnom programu
        public void CenterToRevit(UIApplication uiapp)
        {
            var helper = new WindowInteropHelper(this);
            helper.Owner = uiapp.MainWindowHandle;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private void pipesToElevateBtn(object sender, RoutedEventArgs e)
        {
            // The window closes before the alignment runs, so it is off screen while the generator
            // works with the UIDocument; the rest of this handler still runs after Close.
            this.Close();
            // The buttons are tested in the order centerline, bottom, top, and with none checked
            // nothing changes. Each branch passes AsDouble, the value in internal feet, not the
            // label's formatted text.
            if (centerline.IsChecked == true)
            {
                double cl = _referencePipe.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM).AsDouble();

                MatchPipeElevGenerator.AlignCenterline(_uidoc, _doc, cl, _levelId);
            }
            else if (bop.IsChecked == true)
            {
                double bop = _referencePipe.get_Parameter(BuiltInParameter.RBS_PIPE_BOTTOM_ELEVATION).AsDouble();
                MatchPipeElevGenerator.AlignBOP(_uidoc, _doc, bop, _levelId);
            }
            else if (top.IsChecked == true)
            {
                double top = _referencePipe.get_Parameter(BuiltInParameter.RBS_PIPE_TOP_ELEVATION).AsDouble();
                MatchPipeElevGenerator.AlignTOP(_uidoc, _doc, top, _levelId);
            }
        }

    }




}
