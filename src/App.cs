/*
 * Gates the add-in on its license state through LicenseManager, which wraps the TurboActivate
 * library, and only then builds the Revit ribbon. The ribbon gets a tab with four panels and push
 * buttons, each bound by full class name to a command class in this assembly. Icons and tooltip
 * images are loaded from the assembly's own folder, and F1 help on most buttons points to anchors
 * in a local help page. Any early return of Cancelled or Failed happens before the tab is created,
 * so an unlicensed or expired session shows no tab at all.
 */
using Autodesk.Revit.UI;
using System;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using wyDay.TurboActivate;
using SELMEMEX.Core;
using System.Reflection;
using System.IO;

namespace SELMEMEX
{
    /// <summary>
    /// Revit calls OnStartup once when it loads the application and OnShutdown when it closes.
    /// Everything here happens in OnStartup.
    /// </summary>
    class App : IExternalApplication
    {
        bool? _prevIsActive = null;
        public static RibbonItem UnisoButton { get; private set; }
        public Result OnStartup(UIControlledApplication application)
        {
            // The try covers only the license checks. A TurboActivateException there ends startup
            // with Failed. Exceptions thrown later, while building the ribbon, are not caught
            // here.
            try
            {
                // Check trial, activation, or subscription state before adding ribbon
                if (!LicenseManager.CheckLicense() && !LicenseManager.Activated())
                {
                    // TurboActivate says not active
                    LicenseManager.ShowActivationWizard();

                    // Check again after wizard closes
                    if (!LicenseManager.CheckLicense())
                    {
                        // --- TRIAL MODE ---
                        uint days = LicenseManager.Trial();
                        // The Trial value is used as the number of trial days remaining. Zero
                        // shows an expiry message and returns Cancelled. A trial that is still
                        // running falls through to build the ribbon. If the wizard activated the
                        // product, the recheck passes and the subscription branch below is skipped
                        // for this startup, because that branch runs only when the first check
                        // found a license or an activation.
                        if (days != 0)
                        {
                            TaskDialog.Show("Trial", $"BIM-IT Pipe add-in will work in trial mode until activated. You have {days} days left.");
                        }
                        else
                        {
                            TaskDialog.Show("Trial", "Trial Expired");
                            return Result.Cancelled;
                        }
                    }
                }
                else
                {
                    // Add-in is licensed or activated, but check subscription
                    if (!LicenseManager.HasActiveSubscription(out uint daysLeft))
                    {
                        // This dialog is reached when the product is licensed or activated but
                        // HasActiveSubscription reports false. On success, that call also fills
                        // daysLeft, which drives the 14-day warning in the other branch.
                        TaskDialog expiredDialog = new TaskDialog("Subscription expired")
                        {
                            MainInstruction = "Your subscription has expired.",
                            MainContent = "Would you like to extend subscription?"
                        };
                        expiredDialog.AddCommandLink(
                            TaskDialogCommandLinkId.CommandLink1,
                            "Buy");
                        expiredDialog.CommonButtons = TaskDialogCommonButtons.Cancel;
                        expiredDialog.DefaultButton = TaskDialogResult.CommandLink1;
                        // The command link is the default button, so Enter chooses it. Cancel or
                        // closing the dialog yields a different result, and the purchase page is
                        // not opened.
                        TaskDialogResult tResult = expiredDialog.Show();
                        if (tResult == TaskDialogResult.CommandLink1)
                        {
                            Process.Start("https://shop.example/buy");
                        }
                        // Startup is cancelled whichever button was chosen, so buying mid-session
                        // does not enable the add-in until Revit starts it again.
                        return Result.Cancelled;
                    }
                    else
                    {
                        // Active and subscription valid
                        if (daysLeft <= 14)
                            TaskDialog.Show("Subscription", $"BIM-IT Pipe add-in subscription will expire in {daysLeft} days.");
                    }
                }
            }
            catch (TurboActivateException ex)
            {
                TaskDialog.Show("License Error", ex.Message);
                return Result.Failed;
            }

            // This path serves two purposes: it is the assembly path that each PushButtonData
            // loads its command from, and its folder is the base for the icon, tooltip and help
            // files.
            string assemblyPath = Assembly.GetExecutingAssembly().Location;
            string dllPath = Path.GetDirectoryName(assemblyPath);

            // Ime taba
            string tabName = "BIM-IT Pipe";

            // Kreiranje taba
            application.CreateRibbonTab(tabName);

            // Dodavanje panela
            RibbonPanel annotatePanel = application.CreateRibbonPanel(tabName, "Annotate");
            RibbonPanel modelingPanel = application.CreateRibbonPanel(tabName, "Modeling");
            RibbonPanel viewPanel = application.CreateRibbonPanel(tabName, "View");
            RibbonPanel rsPanel = application.CreateRibbonPanel(tabName, "Resources");

            // The first argument is the button's internal name and must be unique within its
            // panel. The "\n" in the label splits the text over two lines on a large button. The
            // last argument must match the full name of an external command class in this
            // assembly, or the button fails when clicked.
            PushButtonData pipeSizeTag = new PushButtonData("pipeSizeBtn", "Pipe \nSize Tag", assemblyPath, "SELMEMEX.PipeDim.PipeDimTool");
            PushButtonData matchElevation = new PushButtonData("matchElevBtn", "Align Pipe \nElevation", assemblyPath, "SELMEMEX.MatchPipeElevation.MachPipeElevTool");
            PushButtonData AlignSection = new PushButtonData("alignSectionBtn", "Align \nSection", assemblyPath, "SELMEMEX.AlignSection.AlignSectionTool");
            PushButtonData EvenlyDist = new PushButtonData("evenlyDistributeBtn", "Evenly \nDistribute", assemblyPath, "SELMEMEX.EvenlyDistribute.EvenlyDistributeTool");
            PushButtonData TagBranch = new PushButtonData("tagBranchBtn", "Tag \nBranch", assemblyPath, "SELMEMEX.TagBranch.TagBranchTool");
            PushButtonData IsolateBySystemType = new PushButtonData("isolateBySystemBtn", "Isolate by \nSystem Type", assemblyPath, "SELMEMEX.IsolateBySystemType.IsolateBySysTypeTool");
            PushButtonData unIsolateBySystemType = new PushButtonData("unisolateBySystemBtn", "Reset Pipe \nIsolation", assemblyPath, "SELMEMEX.IsolateBySystemType.UnIsolateSysByTypeTool");
            PushButtonData togleInsulation = new PushButtonData("togleInsulationBtn", "Toggle Insulation \nVisibility", assemblyPath, "SELMEMEX.TogleShowInsulation.TogleShowInsulationTool");
            PushButtonData help = new PushButtonData("aboutBtn", "About", assemblyPath, "SELMEMEX.Help.Help");

            // Image paths are built by plain concatenation with a backslash. Each PNG must
            // therefore sit directly beside the assembly for the BitmapImage to load.
            pipeSizeTag.LargeImage = new BitmapImage(new Uri(dllPath + "\\pipedim.png"));
            pipeSizeTag.ToolTip = "Add pipe size tags above spot elevations";
            pipeSizeTag.LongDescription = "Adds a pipe size tag above each spot elevation in the current view. You can select a pipe tag type and specify offsets if needed.";
            pipeSizeTag.ToolTipImage = new BitmapImage(new Uri(dllPath + "\\PipeSizeToolTip.png"));

            matchElevation.LargeImage = new BitmapImage(new Uri(dllPath + "\\pipehalligment.png"));
            matchElevation.ToolTip = "Align pipe elevations";
            matchElevation.LongDescription = "Matches the elevation of multiple pipes to the first selected pipe. Choose between centerline, top, or bottom elevation for alignment.";
            matchElevation.ToolTipImage = new BitmapImage(new Uri(dllPath + "\\PipeElevationToolTip.png"));

            AlignSection.LargeImage = new BitmapImage(new Uri(dllPath + "\\alignsection.png"));
            AlignSection.ToolTip = "Align section to pipe/line";
            AlignSection.LongDescription = "Aligns the section view to a selected pipe or line, centering it on the object. This lets you quickly modify pipes in the section view.";
            AlignSection.ToolTipImage = new BitmapImage(new Uri(dllPath + "\\SectionToolTip.png"));

            EvenlyDist.LargeImage = new BitmapImage(new Uri(dllPath + "\\eqdistribute.png"));
            EvenlyDist.ToolTip = "Space pipes equally";
            EvenlyDist.LongDescription = "Moves selected pipes to maintain equal spacing, keeping the first pipe in place. Define the desired distance between pipes for consistent layout.";
            EvenlyDist.ToolTipImage = new BitmapImage(new Uri(dllPath + "\\EvDistributeToolTip.png"));

            TagBranch.LargeImage = new BitmapImage(new Uri(dllPath + "\\tagbranch.png"));
            TagBranch.ToolTip = "Tag Branch Pipes at Spot Elevation";
            TagBranch.LongDescription = "Adds size tags for all pipes in a branch above the selected spot elevation. Tags stack vertically in pipe order, using the selected tag type with configurable offsets.";
            TagBranch.ToolTipImage = new BitmapImage(new Uri(dllPath + "\\TagBranchTip.png"));

            IsolateBySystemType.LargeImage = new BitmapImage(new Uri(dllPath + "\\isolatebysystem.png"));
            IsolateBySystemType.ToolTip = "Isolate Pipes by System Type";
            IsolateBySystemType.LongDescription = "Isolates pipe runs based on selected system types. First select reference pipes with the systems you want to isolate.";
            IsolateBySystemType.ToolTipImage = new BitmapImage(new Uri(dllPath + "\\IsolateBSTToolTip.png"));

            unIsolateBySystemType.LargeImage = new BitmapImage(new Uri(dllPath + "\\unisolatebysystem.png"));
            unIsolateBySystemType.ToolTip = "Reset Pipe Isolation";
            unIsolateBySystemType.LongDescription = "Removes system-type isolation, making all pipe runs visible again. Reverses the effect of the 'Isolate by System Type' tool.";
            unIsolateBySystemType.ToolTipImage = new BitmapImage(new Uri(dllPath + "\\UnisolateBSTToolTip.png"));

            togleInsulation.LargeImage = new BitmapImage(new Uri(dllPath + "\\insulation.png"));
            togleInsulation.ToolTip = "Toggle Pipe Insulation Visibility";
            togleInsulation.LongDescription = "Switches pipe insulation visibility on/off based on your current view settings.";
            togleInsulation.ToolTipImage = new BitmapImage(new Uri(dllPath + "\\ToggleInsulationToolTip.png"));

            // The About button gets only an icon and a tooltip. It has no long description or
            // tooltip image, and it gets no F1 help below.
            help.LargeImage = new BitmapImage(new Uri(dllPath + "\\HelpIco.png"));
            help.ToolTip = "About BIM-IT Pipe Tools (disclaimer, support, BIM-IT website)";

            // AddItem returns a RibbonItem, which is cast to PushButton so SetF1Help can be
            // applied. The About button's item is not kept.
            PushButton btnPipeSizeTag = annotatePanel.AddItem(pipeSizeTag) as PushButton;
            PushButton btnTagBranch = annotatePanel.AddItem(TagBranch) as PushButton;
            PushButton btnMatchElevation = modelingPanel.AddItem(matchElevation) as PushButton;
            PushButton btnAlignSection = modelingPanel.AddItem(AlignSection) as PushButton;
            PushButton btnEvenlyDist = modelingPanel.AddItem(EvenlyDist) as PushButton;
            PushButton btnIsolateBySystem = viewPanel.AddItem(IsolateBySystemType) as PushButton;
            PushButton btnUnisolateBySystem = viewPanel.AddItem(unIsolateBySystemType) as PushButton;
            PushButton btnToggleInsulation = viewPanel.AddItem(togleInsulation) as PushButton;
            rsPanel.AddItem(help);

            // Each anchor must match an element id in Help/help.html. Otherwise F1 opens the page
            // at its top.
            SetF1Help(btnPipeSizeTag, assemblyPath, "pipe-size-tag");
            SetF1Help(btnTagBranch, assemblyPath, "tag-branch");
            SetF1Help(btnMatchElevation, assemblyPath, "align-pipe-elevation");
            SetF1Help(btnAlignSection, assemblyPath, "align-section");
            SetF1Help(btnEvenlyDist, assemblyPath, "evenly-distribute");
            SetF1Help(btnIsolateBySystem, assemblyPath, "isolate-by-system-type");
            SetF1Help(btnUnisolateBySystem, assemblyPath, "reset-pipe-isolation");
            SetF1Help(btnToggleInsulation, assemblyPath, "toggle-insulation-visibility");

            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        private static void SetF1Help(PushButton pb, string assemblyPath, string anchor)
        {
            string dir = Path.GetDirectoryName(assemblyPath);
            string help = Path.Combine(dir, "Help", "help.html");
            string url = new Uri(help).AbsoluteUri + "#" + anchor;
            pb.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, url));
        }
    }
}
