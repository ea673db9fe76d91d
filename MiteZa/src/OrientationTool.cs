/*
 * A command in the Move menu category that starts automatic model orientation. Execute checks the
 * command-line arguments with OrientOptions and passes the options to StartOrientation.
 * StartOrientation checks the selected objects, installs an AutoOrientator as PrintSession's
 * active overlay and returns BackgroundWorkStarted. When SliceOptimizationRunner is the active
 * tool type, OnChanged opens a file through the resource provider and attaches a new runner built
 * on it. Persist writes the tool's headless command line.
 */
using System;
using System.Runtime.CompilerServices;

    [MenuItem(CommandCategory.Move, "With the orientation tool you have everything to orient your model automatically according to some decision critiria. (minimum critical surface, build time etc.). You can also orient your model to a face.  ", 0)]
    internal sealed class OrientationTool: DocumentBase
    {
        public OrientationTool(): base(StringPool.GetString(313759460))
        {
            this.SetTag(StringPool.GetString(313697442));
            this.SetDescription(StringPool.GetString(313733844));
            this.SetCategory(ResourceStrings.ResourceText325());
            this.SetItemType(typeof(TriangleMarkerRenderer));
            this.SetVisible(true);
            this.SetPriority(2);
        }



        [SpecialName]
        public override string GetToolName()
        {
            return ResourceStrings.ResourceText325();
        }

        [SpecialName]
        public override string GetToolDescription()
        {
            return ResourceStrings.GetText144();
        }

        protected sealed override void OnChanged(EventArgs e)
        {
            base.OnChanged(e);

            if (AppBootstrap.GetMainForm().IsActiveToolType<SliceOptimizationRunner>())
            {
                var plateObject = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313593877), false);

			    var orientation = new SliceOptimizationRunner(plateObject);
			    Attach(orientation, plateObject);
            }
        }

        public CommandResult StartOrientation(ProgressCallback progressCallback, ExportContext exportContext, OrientOptions options)
        {
            // When ReportInvalidItems returns false, the command returns Cancelled and no overlay
            // is created.
            var e = SelectionHelper.ReportInvalidItems(options.selectedObjects, true);
            if (!e)
            {
                return CommandResult.Cancelled;
            }
            else
            {
                // Replaces whatever overlay PrintSession had; the new overlay is set inactive
                // right after it is installed.
                PrintSession.SetActiveOverlay(new AutoOrientator(progressCallback, exportContext, PrintSession.GetCurrentMachine(), options));

                PrintSession.GetActiveOverlay().SetActive(false);
               
            }

            return CommandResult.BackgroundWorkStarted;
        }

        public override CommandResult Execute(params string[] args)
        {
            var e = new OrientOptions();
            var decoded = e.ValidateFilters(args);
            if (!decoded)
            {
                return CommandResult.InvalidArguments;
            }

            // Command-line execution supplies no progress callback or export context, so both are
            // passed as null.
            return StartOrientation(null, null, e);
        }

        public override void Persist()
        {
            var oriParams = new OrientOptions();
            // Removing "(GUI)" from the title lets the line read as a headless command: the title,
            // then " -execute ", then the property description of a newly constructed
            // OrientOptions, not of options the user chose.
            AppBootstrap.WriteHeadlessLine(this.Title().Replace("(GUI)", string.Empty) + " -execute " + oriParams.DescribeProperties());
        }
    }
