using System;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Types of controls to be shown in relevent TrackItemEditor.
    /// </summary>
    [Flags]
    public enum ControlTypes
    {
        /// <summary>
        /// Undefined value.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Plain EditBox: it may contain controls below:
        /// • EditLabel
        /// • EditTextBox
        /// • EditSpinner
        /// </summary>
        EditBox = 1,

        /// <summary>
        /// Coupled EditBox: it may contain controls below:
        /// • Coupled EditSpinners
        /// • Lock Button
        /// • EditLabel
        /// </summary>
        CoupledEditBox = 2,

        /// <summary>
        /// Slidable EditBox: it may contain controls below:
        /// • Slidable EditSpinner
        /// • EditLabel
        /// </summary>
        SlidableEditBox = 4,  //extended from EditBox, as a part of EditBox, fancy but handy.

        /// <summary>
        /// Slider: it may contain controls below:
        /// • Slider
        /// • EditLabel
        /// • EditSpinner
        /// </summary>
        Slider = 8,

        /// <summary>
        /// Combobox: it may contain controls below:
        /// • LabelCombo
        /// </summary>
        Combox = 16,

        /// <summary>
        /// Checkbox: it may contain controls below:
        /// • Checkbox
        /// </summary>
        Checkbox = 32,

        /// <summary>
        /// ControlDial
        /// </summary>
        ControlDial = 64,

        /// <summary>
        /// Color Selector
        /// </summary>
        ColorSelector = 128,

        /// <summary>
        /// ProgressBar
        /// </summary>
        ProgressBar = 256,

        /// <summary>
        /// Text
        /// </summary>
        Text = 512,

        /// <summary>
        /// Sliderbar with value
        /// </summary>
        SlidableEditBoxEx = 1024
    }
}
