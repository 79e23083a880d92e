/*
 * Backs the compression settings editor of a convertor action. Before each render it makes sure
 * the action has zip settings and a file parameter collection, and it lists the SharpCompress
 * archive type names for a dropdown. When the user picks an archive type, the name is mapped back
 * to a SharpCompress archive type, and the helper's description of that type is kept for display.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;
using Pelvevan.Models.Actions;
using Syncfusion.Blazor.DropDowns;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvevan.Blazor.Editor.Components.Actions.ConvertorActions
{
    public partial class ConvertorActionCompressSettingsComponent : PelvevanSolutionComponentBase
    {
        [Parameter]
        public ConvertorAction ConvertorAction { get; set; }

        /// <summary>
        /// Starts empty, so no description shows until a selection matches one of the handled
        /// names.
        /// </summary>
        string archiveDescription { get; set; } = "";

        List<string> archiveTypes { get; set; }

        /// <summary>
        /// Missing objects are created here so the markup can bind to ZipSettings.Files without
        /// null checks. Settings that already exist are kept as they are, and ZipSettings has to
        /// exist before Files can be checked.
        /// </summary>
        protected override void OnParametersSet()
        {
            if(ConvertorAction.ZipSettings == null)
            {
                ConvertorAction.ZipSettings = new ConvertorZipSettings();
            }

            if (ConvertorAction.ZipSettings.Files == null)
            {
                ConvertorAction.ZipSettings.Files = new Pelvevan.Models.PelvevanModels.PelvevanParameters();
            }

            // These are the enum names exactly as declared, so an entry reaches a case in
            // SetArchiveDescription only if it has the same spelling.
            archiveTypes = Enum.GetNames(typeof(SharpCompress.Common.ArchiveType)).ToList();
        }

        private void ArchiveSelect(SelectEventArgs<string> args)
        {
            var selectedArchive = args.ItemData;
            SetArchiveDescription(selectedArchive);
        }

        /// <summary>
        /// Matching is by exact, case-sensitive string. A name outside the five cases, or null,
        /// leaves the previous description unchanged.
        /// </summary>
        private void SetArchiveDescription(string archive)
        {
            switch (archive)
            {
                case "Rar":
                    archiveDescription = Pelvevan.Services.ZipHelper.GetDescription(SharpCompress.Common.ArchiveType.Rar);
                    break;

                case "Zip":
                    archiveDescription = Pelvevan.Services.ZipHelper.GetDescription(SharpCompress.Common.ArchiveType.Zip);
                    break;

                case "Tar":
                    archiveDescription = Pelvevan.Services.ZipHelper.GetDescription(SharpCompress.Common.ArchiveType.Tar);
                    break;

                case "SevenZip":
                    archiveDescription = Pelvevan.Services.ZipHelper.GetDescription(SharpCompress.Common.ArchiveType.SevenZip);
                    break;

                case "GZip":
                    archiveDescription = Pelvevan.Services.ZipHelper.GetDescription(SharpCompress.Common.ArchiveType.GZip);
                    break;
            }
        }
    }
}
