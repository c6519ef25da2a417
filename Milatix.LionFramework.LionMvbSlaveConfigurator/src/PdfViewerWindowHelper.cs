/*
 * Builds a list of PDF viewer view models from the PDF named in the ProcessData setting. The path
 * is resolved against the folder of this module's assembly, and then a resolved viewer view model
 * renders the file. Each page image it produces is wrapped in its own new view model. Any
 * exception in path handling or rendering is caught, and the caller receives the list as filled so
 * far, possibly empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator
{
    public static class PdfViewerWindowHelper
    {
        public static List<PdfViewerWindowViewModel> LoadPdfViewerImages()
        {
            List<PdfViewerWindowViewModel>           pdfViewerImageList = new List<PdfViewerWindowViewModel>();
            string path         = string.Empty;
            // The base folder is the directory of the assembly that defines PVNameListVM, not the
            // process's working directory.
            string appPath      = Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(PVNameListVM)).Location);
            try
            {
                if( Path.IsPathRooted(Milatix.LionFramework.LionMvbSlaveConfigurator.Properties.Settings.Default.ProcessData ) )
                {
                    path         = Milatix.LionFramework.LionMvbSlaveConfigurator.Properties.Settings.Default.ProcessData;
                }
                else
                {
                    // A relative setting is joined with a backslash, so "docs\a.pdf" becomes
                    // "<assembly folder>\docs\a.pdf". A rooted setting is used unchanged.
                    path         = appPath + "\\" + Milatix.LionFramework.LionMvbSlaveConfigurator.Properties.Settings.Default.ProcessData;
                }

                CreatePdfViewerVMData(path, ref pdfViewerImageList);
            }
            catch(Exception)
            {

            }
            return pdfViewerImageList;
        }

        private static void CreatePdfViewerVMData( string pathPdf, ref List<PdfViewerWindowViewModel> pdfViewerList )
        {
            // This resolves through the interface and then casts to the concrete type. The cast
            // throws if the locator returns another implementation, and that exception lands in
            // the caller's catch.
            PdfViewerWindowViewModel    vM = (PdfViewerWindowViewModel)ServiceLocator.Instance.Resolve<IPdfViewerWindowViewModel>();
            vM.CreatePdfViewer(pathPdf, null);
            foreach( PdfViewerData pdfImage in vM.PdfViewerImageColl)
            {
                PdfViewerWindowViewModel    pdfVM       = new PdfViewerWindowViewModel();
                // UriKind.Absolute requires an absolute path. Building the path from the assembly
                // folder gives one even when the setting is relative.
                pdfVM.PdfFile                           = new Uri(pathPdf, System.UriKind.Absolute);
                pdfVM.Selected_PdfViewerObj.PdfViewerImage   = pdfImage.PdfViewerImage;
                pdfVM.Selected_PdfViewerObj.ImagePathFile    = pdfImage.ImagePathFile;
                pdfVM.Selected_PdfViewerObj.OrderNumberStr   = pdfImage.OrderNumberStr;
                // Every view model created in this loop shares the one image collection from vM.
                // Changes made to it through any of them are seen by all.
                pdfVM.PdfViewerImageColl                     = vM.PdfViewerImageColl;
                pdfViewerList.Add(pdfVM);
            }
        }
    }
}
