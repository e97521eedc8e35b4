/*
 * Adds default intro and outro items, built from pictures of the timeline's first and last items,
 * when the timeline's intro/outro proxies are empty. Fill checks the timeline, starts a
 * BackgroundWorker and shows a progress dialog, returning true only when that work was started.
 * The worker finds the two edge items and gets an image file for each. It then marshals to the UI
 * thread to open one history transaction, add the new items and commit. The completion handler
 * closes the progress dialog, raises the timeline change and unhooks its handlers.
 */
using System;
using System.Windows;
using System.ComponentModel;
using SelleVan.Editing;
using SelleVan.Common;
using SelleVan.NVResources;
using D_Trace = System.Diagnostics.Trace;

namespace SelleVan.EditingUI
{
	public class IntroOutroAutoFiller
	{
		public bool Fill()
		{
			Timeline timeline = EditingViewSolution.Current.Movie as Timeline;

			if (timeline == null)
				return false;

			// Returns false without doing any work when proxy items already exist.
			if(!IntroOutroAutoFillerHelper.IsIntroOutroProxyEmpty(timeline))
				return false;

			// take snapshot & save pictures on first and last items, then create default item
			BackgroundWorker worker = new BackgroundWorker();
			worker.DoWork += snapshot_DoWork;
			worker.RunWorkerCompleted += snapshot_RunWorkerCompleted;
			worker.RunWorkerAsync();

			//open progress dialog
			SingletonObject<EditingMethods>.Instance.ShowProgressDialog(false, false);

			return true;
		}

		private void snapshot_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			SingletonObject<EditingMethods>.Instance.CloseProgressDialog();
			EditingViewSolution.OnTimelineChanged();

			// remove handlers
			BackgroundWorker worker = sender as BackgroundWorker;
			if (worker != null)
			{
				// The handlers are detached so the worker's events no longer point back at this
				// filler.
				worker.DoWork -= snapshot_DoWork;
				worker.RunWorkerCompleted -= snapshot_RunWorkerCompleted;
			}
		}

		private void snapshot_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				// if there is no proxy item in timeline, need to create the default one
				Timeline timeline = EditingViewSolution.Current.Movie as Timeline;
				if (timeline != null)
				{
					// get the first & last item in timeline and save the grab content as picture file or get the existing picture file
					VisualItem firstEdgeProxyVisualItem = null;
					VisualItem lastEdgeProxyVisualItem = null;
					IntroOutroAutoFillerHelper.GetFirstAndLastItem(timeline, ref firstEdgeProxyVisualItem, ref lastEdgeProxyVisualItem);

					// Nothing to capture; this return comes before the transaction starts, so
					// there is nothing to commit, and e.Result stays unset.
					if (firstEdgeProxyVisualItem == null && lastEdgeProxyVisualItem == null)
						return;

					// get frame based on max resolution
					int width = EditingViewSolution.Current.Setting.Resolution.Width;
					// Each side is capped on its own, so 3840x2160 becomes 1920x1080, and so does
					// 2560x1440.
					width = (width > 1920) ? 1920 : width;
					int height = EditingViewSolution.Current.Setting.Resolution.Height;
					height = (height > 1080) ? 1080 : height;

					//start our own transaction here...
					Application.Current.Dispatcher.Invoke((Action)(() =>
					{
						// The transaction opens on the UI thread before any item is added, so both
						// new items land in a single history step; its callback raises the
						// timeline change.
						EditingViewSolution.Current.History.Start("AddDefaultIntroOutroProxyItem", () =>
						{
							EditingViewSolution.OnTimelineChanged();
						});
					}));

					try
					{
					for (int i = 0; i < 2; i++)
					{
						string fileName = "";
						VisualItem edgeProxyVisualItem = (i == 0) ? firstEdgeProxyVisualItem : lastEdgeProxyVisualItem;

						if (edgeProxyVisualItem != null)
						{
							// An image item's own file is reused. Video and composite items are
							// grabbed at the capped size and saved, and any other kind comes from
							// a snapshot of the whole timeline at the item's start, with black
							// video skipped.
							if (edgeProxyVisualItem is ImageItem)
							{
								fileName = (edgeProxyVisualItem as ImageItem).FullName;
							}
							else if (edgeProxyVisualItem is VideoItem)
							{
								System.Windows.Media.Imaging.BitmapFrame frame = (edgeProxyVisualItem as VideoItem).GrabThumbnailDirectly(width, height);
								fileName = SavePicture(frame);
							}
							else if (edgeProxyVisualItem is CompositeItem)
							{
								System.Windows.Media.Imaging.BitmapFrame frame = (edgeProxyVisualItem as CompositeItem).GrabThumbnailDirectly(width, height);
								fileName = SavePicture(frame);
							}
							else
							{
								// for title & chapter item
								long frameTime = edgeProxyVisualItem.StartTime;
								Snapshot snapshotHelper = new Snapshot(timeline);
								snapshotHelper.IsSkipBlackVideo = true;
								System.Windows.Media.Imaging.BitmapFrame frame = snapshotHelper.GetVideoFrame(frameTime);
								fileName = SavePicture(frame);
							}

							// call UI dependent method in UI thread
							if (!string.IsNullOrEmpty(fileName))
							{
								// Invoke blocks until the UI thread runs the delegate, so the
								// captured i still holds this pass's value; the flag passed on is
								// true only for the first item.
								Application.Current.Dispatcher.Invoke( new Action (()=> 
								{
									VisualItem item = TimelineHelper.CreateVisualItemFromAssetID(IntroOutroAutoFillerHelper.GetAsset(timeline, fileName));
									if (item != null)
									{
										item.Description = IntroOutroAutoFillerHelper.AUTO_FILLER_TAG;
										PipWizardHelper.SetToScaleAndFit(item);
										IntroOutroAutoFillerHelper.AddDefaultIntroOutroProxyItem(timeline, item, (i != 0 ? false : true));
									}
							} ));
							}
				}
					}

					}
					finally
					{
					// Commit runs in finally so the transaction opened above is closed even when
					// grabbing or saving throws.
					Application.Current.Dispatcher.Invoke(new Action(() =>
				{
						EditingViewSolution.Current.History.Commit();
					}));
					}
				}
			}
			catch(ArgumentNullException)
			{
				// if can't get frame, then just return
				return;
			}
			catch
			{
	}

			// Reached after success, or after any exception other than ArgumentNullException,
			// which is swallowed above; ArgumentNullException returns without a result.
			e.Result = true;
		}

		/// <summary>
		/// Writes the frame into the configured picture directory under the first free numbered
		/// name and returns its path. It returns an empty string for a null frame, a missing
		/// directory or any error while writing.
		/// </summary>
		private string SavePicture(System.Windows.Media.Imaging.BitmapFrame frame)
		{
			if (frame == null)
				return "";

			long i = 0;
			string ext = string.Format(".{0}", EditingSolution.Configuration.Editing.SavePictureFormat.ToString().ToLower());
			string path = EditingSolution.Configuration.Editing.SavePictureDirectory;
			string fileTitle = Strings.EditingUISnapshotFileName;

			if (!(new System.IO.DirectoryInfo(path)).Exists)
			{
				return "";
			}

			string fileName;
			do
			{
				i++;
				// A name is the directory, a separator, the title, a six-digit counter and the
				// format's lowercase extension, as in title000001; D6 is a minimum width, so
				// counts past 999999 just get longer.
				fileName = string.Format("{0}{1}{2}{3}{4}", path, System.IO.Path.DirectorySeparatorChar, fileTitle, i.ToString("D6"), ext);

				try
				{
					if (!(new System.IO.FileInfo(fileName)).Exists)
					{
						System.Windows.Media.Imaging.BitmapEncoder encoder = null;
						switch (EditingSolution.Configuration.Editing.SavePictureFormat)
						{
							case SavedPictureFormat.JPG:
								encoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
								break;

							case SavedPictureFormat.PNG:
								encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
								break;

							case SavedPictureFormat.TIF:
								encoder = new System.Windows.Media.Imaging.TiffBitmapEncoder();
								break;

							case SavedPictureFormat.GIF:
								encoder = new System.Windows.Media.Imaging.GifBitmapEncoder();
								break;

							// Any format not listed above also gets the BMP encoder.
							case SavedPictureFormat.BMP:
							default:
								encoder = new System.Windows.Media.Imaging.BmpBitmapEncoder();
								break;
						}

						using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
						{
							encoder.Frames.Add(frame);
							encoder.Save(fs);
						}
					}
					else
					{
						// continue jumps to the loop test and tries the next number; the break
						// below is reached only after a file was written.
						continue;
					}
				}
				catch (Exception)
				{
					return "";
				}

				break;
			}
			while (i < long.MaxValue);

			return fileName;
		}
	}
}
