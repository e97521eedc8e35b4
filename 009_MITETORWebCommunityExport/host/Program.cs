using System;
using System.Configuration;
using System.Net;
using System.Threading;
using System.Windows;
using MITETOR.WebCommunity.Export.Interop.CoClasses;
using MITETOR.WebCommunity.Export.Interop.Interfaces;

namespace CommunityExportHost
{
    /// <summary>
    /// Creates the export, hands it two files, shows it and answers its events, then prints the
    /// results: CommunityExportHost [file1 [file2]]. The communities are the web plug-in's local
    /// replacement (App.config: community/providers.xml; sign in to YouTube as anna/secret); the
    /// uploads land in community/uploads.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            // The export asks its services address before it shows anything: the host answers it
            // (and the local sign-in pages) on this machine.
            var services = new HttpListener();
            services.Prefixes.Add(ConfigurationManager.AppSettings["MITETOR.WebCommunity.ServicesUri"]);
            services.Start();
            new Thread(() =>
            {
                try
                {
                    while (true) services.GetContext().Response.Close();
                }
                catch (HttpListenerException)
                {
                }
            }) { IsBackground = true }.Start();

            var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            var export = new CommunityExport();
            bool closed = false;

            export.CommunityExportDidClose += () =>
            {
                closed = true;
                Console.WriteLine("The export closed.");
                app.Shutdown();
            };
            export.UploadWillStart += () => Console.WriteLine("Upload starts.");
            export.UploadProgressCallback += info =>
                Console.WriteLine("{0}: {1}% ({2})", info.Strings.ItemXofNisUploading, info.RawData.PercentageSent, info.Strings.Speed);
            // This host has no transcoder: it hands the files back as they are.
            export.MediaItemsNeedTranscoding += items => export.UpdateTranscodedMediaItemsAndUpload();
            // Shows the finish screen of the upload window, which the export keeps hidden.
            export.UploadDidFinish += () => export.Activate();

            var files = new IFileMediaItem[]
            {
                new FileMediaItem(args.Length > 0 ? args[0] : "holiday.mp4", "Holiday", "Our summer holiday", null, 30),
                new FileMediaItem(args.Length > 1 ? args[1] : "party.mp4", "Party", "The birthday party", null, 45)
            };

            export.ShowDialog(files);
            // The main window has closed; an upload window may still be working.
            if (!closed) app.Run();

            foreach (ITransferResultItem result in export.ObtainTransferResults())
            {
                Console.WriteLine("{0}: {1} ({2})", result.FileName, result.TransferSuccessful ? "uploaded" : "not uploaded", result.Message);
            }
            return 0;
        }
    }
}
