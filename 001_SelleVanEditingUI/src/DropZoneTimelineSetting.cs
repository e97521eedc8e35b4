/*
 * Holds a set of timeline format choices and two project flags as plain get/set properties, with
 * no checks or change notification, so values are kept exactly as given.
 */
using System.Windows;
using SelleVan.Common;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
	public class DropZoneTimelineSetting
	{
		private VMDAspectRatio _aspectRatio;
		private VMDResolution _resolution;
		private VMDFrameRate _framRate;
		private bool _isPortraitVideoProject;
		private bool _isOneClickVideoStory = false;

		public VMDAspectRatio AspectRatio
		{
			get { return _aspectRatio; }
			set { _aspectRatio = value; }
		}

		public VMDResolution Resolution
		{
			get { return _resolution; }
			set { _resolution = value; }
		}

		public VMDFrameRate FrameRate
		{
			get { return _framRate; }
			set { _framRate = value; }
		}

		public bool IsPortraitVideoProject
		{
			get { return _isPortraitVideoProject; }
			set { _isPortraitVideoProject = value; }
		}

		public bool IsOneClickVideoStory
		{
			get { return _isOneClickVideoStory; }
			set { _isOneClickVideoStory = value; }
		}

	}
}
