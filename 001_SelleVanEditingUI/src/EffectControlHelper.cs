/*
 * Maps an effect identifier and a property position to the kind of editor control to show for that
 * property, using one fixed table built when the class is first used. Each table row pairs an
 * effect Guid with an ordered list of property descriptors, and each descriptor holds a display
 * name, a property class and a ControlTypes value. GetEffectControlType is the only public entry
 * point. It scans the rows in order and answers from the first row whose Guid matches, whose list
 * is long enough for the index, and whose descriptor type equals the given type. If no row
 * matches, it returns Unknown. Nothing here writes to the table after it is built.
 */
using SelleVan.Editing;
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// A static class, so it cannot be instantiated and has no per-instance state. Every call reads
    /// the same static table, and no code here writes to that table after initialization.
    /// Concurrent calls therefore only read shared data. There is no setup step and no required
    /// call order: the runtime builds the table before the first member access, and the first
    /// GetEffectControlType call can be made at once.
    /// </summary>
    static public class EffectControlHelper
    {
        /// <summary>
        /// Rows are matched by Guid, and properties by their position in each inner array. The
        /// order of PropertyControl entries within a row is therefore the contract with callers:
        /// inserting, deleting or reordering one shifts the index of every later property of that
        /// effect. The same property class can map to different controls in different rows. For
        /// example, FXPropertyPosition gives EditBox for Corner Pin's Top Left but SlidableEditBox
        /// for Hyperspace's Center, so the control choice belongs to the row, not the type. Some
        /// rows combine members with |, such as EditBox|Slider. The readonly modifier fixes only
        /// the array reference, not its elements.
        /// </summary>
        static private readonly EffectControl[] _effectControlTable = 
            new EffectControl[]
			{
				new EffectControl 
				{
					// Each Guid is parsed from its string during static initialization. A
					// malformed string would throw there, and the runtime would report the failure
					// as a TypeInitializationException on the first use of EffectControlHelper, so
					// every new row needs a valid Guid string. Parsing ignores the case of the hex
					// digits. The table mixes upper- and lower-case strings, and these still
					// compare by value in the lookup. An upper-case and a lower-case spelling of
					// the same digits would make two rows with equal keys.
					Guid = new Guid ("4B7C951A-36D3-4E5F-83B8-0EC324AE75CC"), 
					EffectName = "Alpha Glow",  
					PropertyControl = new PropertyControl[]
					{ 
						new PropertyControl("Blur", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Amount", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Brightness", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Color", typeof(FXPropertyColor), ControlTypes.ColorSelector)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("9CF8A448-8B98-4040-B50C-1C45EC13B459"), 
					EffectName = "Alpha Adjust",  
					PropertyControl = new PropertyControl[]
					{ 
						new PropertyControl("Ignore Alpha", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Invert Alpha", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Mask Only", typeof(FXPropertyBool), ControlTypes.Checkbox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("8340D354-4256-40E5-9988-2E0DB5B98E80"), 
					EffectName = "Chromakey",  
					PropertyControl = new PropertyControl[]
					{ 
						new PropertyControl("Invert", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Mask Only", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Key Color", typeof(FXPropertyColor), ControlTypes.ColorSelector),
						new PropertyControl("Similarity", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("16B1FD54-3A3B-4A7E-8DCD-D72E02618E08"), 
					EffectName = "Corner Pin",  
					PropertyControl = new PropertyControl[]
					{ 
						new PropertyControl("Top Left", typeof(FXPropertyPosition), ControlTypes.EditBox),
						new PropertyControl("Top Right", typeof(FXPropertyPosition), ControlTypes.EditBox),
						new PropertyControl("Bottom Left", typeof(FXPropertyPosition), ControlTypes.EditBox),
						new PropertyControl("Bottom Right", typeof(FXPropertyPosition), ControlTypes.EditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("E5166A63-ED9B-41BA-9AF8-B00E5761F4CF"), 
					EffectName = "Edge Feathering",  
					PropertyControl = new PropertyControl[]
					{ 
						new PropertyControl("Amount", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("C5BE4886-672C-48C4-8E72-F4BFE9B7FF66"), 
					EffectName = "Fade to Color",  
					PropertyControl = new PropertyControl[]
					{ 
						new PropertyControl("Dip Color", typeof(FXPropertyColor), ControlTypes.ColorSelector)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("11b974d9-28e6-4fe7-be91-2dfca309175d"), 
					EffectName = "Drop Shadow",  
					PropertyControl = new PropertyControl[]
					{ 
						new PropertyControl("Shadow Only", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Color", typeof(FXPropertyColor), ControlTypes.ColorSelector),
						new PropertyControl("Opacity", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Light Source", typeof(FXPropertyDouble), ControlTypes.ControlDial),
						new PropertyControl("Distance", typeof(FXPropertyDouble), ControlTypes.SlidableEditBox),
						new PropertyControl("Blur", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Extend", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("6b2891fe-55b6-4475-b928-7671208876c2"), 
					EffectName = "Image Matte",  
					PropertyControl = new PropertyControl[]
					{ 
						new PropertyControl("File Path", typeof(FXPropertyFrame),	ControlTypes.Combox),
						new PropertyControl("Invert", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Mask Only", typeof(FXPropertyBool), ControlTypes.Checkbox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("4b05396e-5e8e-4ac0-9e9f-bbdb61c655e1"), 
					EffectName = "Brightness & Contrast",  
					PropertyControl = new PropertyControl[]
					{ 
						new PropertyControl("Contrast", typeof(FXPropertyLong), ControlTypes.EditBox|ControlTypes.Slider),
						new PropertyControl("Brightness", typeof(FXPropertyLong), ControlTypes.EditBox|ControlTypes.Slider)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("edb9657a-2539-4b7b-8b0d-008d561bbdb8"),
					EffectName = "Hue & Saturation & Luminance",  
					PropertyControl = new PropertyControl[]
					{ 
						new PropertyControl("Hue", typeof(FXPropertyLong), ControlTypes.EditBox|ControlTypes.Slider),
						new PropertyControl("Saturation", typeof(FXPropertyLong), ControlTypes.EditBox|ControlTypes.Slider),
						new PropertyControl("Luminance", typeof(FXPropertyLong), ControlTypes.EditBox|ControlTypes.Slider)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("98c2cfec-2603-4945-8b91-81e7f562cb59"),
					EffectName = "Adjust Color Channels",  
					PropertyControl = new PropertyControl[]
					{ 
						new PropertyControl("Red", typeof(FXPropertyLong), ControlTypes.Slider),
						new PropertyControl("Green", typeof(FXPropertyLong), ControlTypes.Slider),
						new PropertyControl("Blue", typeof(FXPropertyLong), ControlTypes.Slider)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("7f942878-f380-44cd-b2b7-2d95b7e362fb"),
					EffectName = "Flip",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Direction", typeof(FXPropertyEnum), ControlTypes.Combox)
					}
				},
				new EffectControl    
				{
					Guid = new Guid ("eed6922a-c5d8-4b57-8733-19489b9cd70f"),
					EffectName = "Duo Tone",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Shadows", typeof(FXPropertyColor), ControlTypes.ColorSelector),
						new PropertyControl("Highlights", typeof(FXPropertyColor), ControlTypes.ColorSelector)
					}
				},
				new EffectControl    
				{
					Guid = new Guid ("494a53cb-540f-4378-81c9-523cd13a9f37"),
					EffectName = "Colorize",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Intensity", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Color", typeof(FXPropertyColor), ControlTypes.ColorSelector)
					}
				},				
				new EffectControl    
				{
					Guid = new Guid ("33160ebe-4738-4477-b1b2-1ce02fe496a5"),
					EffectName = "Color Enhance",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Strength", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},				
				new EffectControl    
				{
					Guid = new Guid ("d2a698f8-18eb-4bc2-b80d-b9b950d0f9dc"),
					EffectName = "Invert",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Red", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Green", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Blue", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Invert Luminance", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Invert Saturation", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Invert Hue", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Solarize", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl    
				{
					Guid = new Guid ("6A7CD0DA-D54A-4281-942C-513114E51849"),
					EffectName = "Swap channel",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Swap RGB values to", typeof(FXPropertyEnum), ControlTypes.Combox)
					}
				},
				new EffectControl
				{
					Guid = new Guid("ef7869b6-f794-4e87-99a1-e0ee88ca81b5"),
					EffectName = "Acid",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Color", typeof(FXPropertyColor), ControlTypes.ColorSelector)
					}
				},
				new EffectControl    
				{
					Guid = new Guid ("4e1e96fb-f22a-4f27-8ac9-d9b1390e52f1"),
					EffectName = "Filter Color",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Intensity Red", typeof(FXPropertyLong), ControlTypes.Slider),
						new PropertyControl("Intensity Green", typeof(FXPropertyLong), ControlTypes.Slider),
						new PropertyControl("Intensity Blue", typeof(FXPropertyLong), ControlTypes.Slider),
					}
				},
				new EffectControl    
				{
					Guid = new Guid ("8239c624-00be-4ce8-b1ee-9a3b08bbafc6"),
					EffectName = "Multiply Pixel",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Factor", typeof(FXPropertyLong), ControlTypes.Slider)
					}
				},
				new EffectControl    
				{
					Guid = new Guid ("3aaa6b33-a8e8-47f2-a6d8-3e3735cbe0a2"),
					EffectName = "ExtremeRGB",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("High", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("Medium", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("Low", typeof(FXPropertyEnum), ControlTypes.Combox),
					}
				},
				new EffectControl    
				{
					Guid = new Guid ("56366f92-6da8-4eb3-a8c9-6100aa59c3bb"),
					EffectName = "Motion Blur",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Direction", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("Strength", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
					}
				},
				new EffectControl    
				{
					Guid = new Guid ("0ab48dfd-4aa3-46cb-b4b3-3b5f3b96f83b"),
					EffectName = "Gaussian Blur",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Amount", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl    
				{
					Guid = new Guid ("7c69bbde-27d2-46cd-ab22-62f6a44c04eb"),
					EffectName = "Ghosting",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Intensity", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Zoom", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Circle Speed", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl    
				{
					Guid = new Guid ("8a64b8e6-7982-42c6-b05f-87bbc4f63f96"),
					EffectName = "Sharpen",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Size", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Amount", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Threshold", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl    
				{
					Guid = new Guid("70905CFC-BEA1-4BA9-80DA-6C3D303D18F3"),
					EffectName = "TiltShift",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Type", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("Amount", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Contrast", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Saturation", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("497068EF-06B9-4003-BC96-A151CBB76F2B"),
					EffectName = "Lens Distortion",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Intensity", typeof(FXPropertyLong), ControlTypes.EditBox|ControlTypes.Slider)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("e977868F-52D4-462D-AC6E-5A30347DDA29"),
					EffectName = "Pinch",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Intensity", typeof(FXPropertyLong), ControlTypes.EditBox|ControlTypes.Slider)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("5E0E15A9-14B5-40D9-8450-DE0EC58EDAA7"),
					EffectName = "Twirl",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Strength", typeof(FXPropertyLong), ControlTypes.EditBox|ControlTypes.Slider)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("EAE870C6-0921-4D66-A70F-6806341E5F6E"),
					EffectName = "Super Twirl",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Strength", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Deformation", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
					}
				},
				new EffectControl
                {
					Guid = new Guid("4d3fb168-3b3a-48b9-b989-aa536273363f"),
					EffectName = "Air Brush",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Intensity", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid("2092b184-1bfd-4cdb-a763-009342c54eb9"),
					EffectName = "Sketch",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Invert", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Blend Style", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("Thickness", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Blend", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Color Detail", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid("6375DF27-99DD-4E22-B563-F382DE2EA076"),
					EffectName = "Metallic",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Intensity", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid("2b99d9af-3dc1-4ac9-9948-657580a10180"),
					EffectName = "Old Film",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Intensity", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Desaturation", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Noise", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Dust", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Scratches", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Frame Jitter", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Flicker Amount", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("e791106B-A446-4DB1-A8A0-33EC4E1B9DD2"),
					EffectName = "Mosaic",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Size", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("D16004F7-0849-4940-8B44-FCB9BEE8264F"),
					EffectName = "Crystalize",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Static", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Amount", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("C01F828B-1D43-4E2E-B934-AB50167ABFB7"),
					EffectName = "Glow",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Strength", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Diffusion", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("833bf5ce-1338-4c33-a95d-1a1195d16c86"),
					EffectName = "Glowing Edges",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Intensity", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("40dfc877-975c-4705-a54b-f88df00384eb"),
					EffectName = "Threshold",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Intensity", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Shadow", typeof(FXPropertyColor), ControlTypes.ColorSelector),
						new PropertyControl("Highlight", typeof(FXPropertyColor), ControlTypes.ColorSelector)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("01a87154-9c14-484c-8eb6-702c5886bd4d"),
					EffectName = "Posterize",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Intensity", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("4e436e22-b4f5-4926-b87e-595126d10ed8"),
					EffectName = "Splash",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Static", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Radius", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Smoothness", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("CC49D9CC-125A-4C2D-A744-2E76B875F8AE"),
					EffectName = "Earthquake",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Magnitude", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Horizontal", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Vertical", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Rotation", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Smoothness", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Crop", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid("0C73F162-082B-4D6F-8FFA-49895B2409CB"),
					EffectName = "Find Edges",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Invert", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Blend", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid("343cee6d-db7d-4ea1-9e41-7f460f4c2fe1"),
					EffectName = "Emboss",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Colored", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Angle (degree)", typeof(FXPropertyLong), ControlTypes.EditBox),
						new PropertyControl("Relief", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Contrast", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Blend", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("ce8db823-24e3-4955-b5c5-31a81ebac72f"),
					EffectName = "Scanlines",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Thickness", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Coverage", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("CB0B4329-6674-4439-9A7F-A708921CA46D"),
					EffectName = "Voxelize",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Size", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Variation", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid("49348036-c575-4515-9c23-1a9bc6570d8c"),
					EffectName = "Color Stripes",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Type", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("Distance", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("B3230919-BC3A-4AC8-A5F5-AAF17C9B4B1C"),
					EffectName = "Duplicate",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Horizontal", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Vertical", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("e6f3ea23-0e40-4f2d-b13c-2bccd1f4f710"),
					EffectName = "Kaleidoscope",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Depth", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Tile", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("CBE20A0B-E3AE-44DC-BC65-8D692FA7FD0E"),
					EffectName = "Hyperspace",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Gravity", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Speed", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Distance", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Center", typeof(FXPropertyPosition), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid("865ac9d7-f86b-4c44-9497-d3036e2a94ba"),
					EffectName = "Computercode",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Font Size", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Text Color", typeof(FXPropertyColor), ControlTypes.ColorSelector)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("5B84931F-C252-405F-8638-A0067A8586BE"),
					EffectName = "Sparkle",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Brightness", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Radius", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Diffusion", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("8842c8d0-90eb-49af-b563-bcc7a48eb8f9"),
					EffectName = "Ripple",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Center", typeof(FXPropertyPosition), ControlTypes.SlidableEditBox),
						new PropertyControl("Width", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Height", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Wave Length", typeof(FXPropertyDouble), ControlTypes.SlidableEditBox),
						new PropertyControl("Wave Speed", typeof(FXPropertyDouble), ControlTypes.SlidableEditBox),
						new PropertyControl("Wave Amplitude", typeof(FXPropertyDouble), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("971D7F1B-5CD0-4638-BCC3-288A498A2CE8"),
					EffectName = "Pond Ripples",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Intensity", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Magnitude", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Center", typeof(FXPropertyPosition), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("1AA62866-2366-4106-B95F-F9D36D803EF8"),
					EffectName = "Refraction",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Strength", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Frequency", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Opacity", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				
				new EffectControl
				{
					Guid = new Guid("08c209b5-7d13-4857-a80c-46e25f62b951"),
					EffectName = "Wobbles",
					PropertyControl = new PropertyControl[]
					{			
						new PropertyControl("Strength", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Speed", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid("BF18B04B-A33C-4FE5-9146-B907DB99B873"),
					EffectName = "Wave",
					PropertyControl = new PropertyControl[]
					{			
						new PropertyControl("Horizontal Amplitude", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Vertical Amplitude", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Horizontal Frequency", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Vertical Frequency", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("3E2D5FDB-612E-4948-926D-FDDFFAB8F7F2"),
					EffectName = "Water",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Static", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Amount", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("C98AA615-8B7D-4C63-90FC-3DD1918BC6FF"),
					EffectName = "Fire",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("FlameLen", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Turbulence", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Color", typeof(FXPropertyColor), ControlTypes.ColorSelector)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("64118955-BF5D-4EB5-A883-D84E37035828"),
					EffectName = "Heat Trails",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Intensity", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Distance", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Velocity", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Brightness", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("69300A8C-2FA6-4B30-8528-BEB124005539"),
					EffectName = "Smoke",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Intensity", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Turbulence", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Irregularity", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("b829ae6f-b3a9-4bac-b101-85cacd7565d6"),
					EffectName = "Aquarium",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Intensity", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Trail Len", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Bobble Speed", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("e8935333-d414-4d82-b7e2-f9145919c940"),
					EffectName = "Bouncing",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Delay", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),	
						new PropertyControl("Bounces", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),	
						new PropertyControl("Gravity", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Center", typeof(FXPropertyPosition), ControlTypes.SlidableEditBox)
					}
				},				
				new EffectControl
				{
					Guid = new Guid ("100bef2b-32a1-4f4c-9e51-2003bc00ddc4"),
					EffectName = "CreditText",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("AutoSize", typeof(FXPropertyBool), ControlTypes.Checkbox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("2b255cad-ff2e-427b-8587-62889a25ace2"),
					EffectName = "Curl",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Spin", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Tilt", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("e0bde49c-b546-47f7-911b-311c665b836b"),
					EffectName = "DanceText",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("AutoSize", typeof(FXPropertyBool), ControlTypes.Checkbox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("f1254610-21e7-4a20-8360-7ff242f604fe"),
					EffectName = "ExpandText",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Transparency", typeof(FXPropertyDouble), ControlTypes.SlidableEditBox),
						new PropertyControl("Grow Time", typeof(FXPropertyDouble), ControlTypes.SlidableEditBox),
						new PropertyControl("Vanish Time", typeof(FXPropertyDouble), ControlTypes.SlidableEditBox),
						new PropertyControl("Center", typeof(FXPropertyPosition), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("b046c34d-35af-4c46-a3c3-dd3b0162bd2d"),
					EffectName = "FadeText",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Transparency", typeof(FXPropertyDouble), ControlTypes.SlidableEditBox),
						new PropertyControl("Grow Time", typeof(FXPropertyDouble), ControlTypes.SlidableEditBox),
						new PropertyControl("Vanish Time", typeof(FXPropertyDouble), ControlTypes.SlidableEditBox),
						new PropertyControl("Center", typeof(FXPropertyPosition), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("bf41e4ab-9163-4f3d-ad60-368faa9a6c1a"),
					EffectName = "VerFlipping",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("ClockWise", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Delay", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Flips", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Center", typeof(FXPropertyPosition), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("287739bc-073a-4614-8176-db65ee2ce2ea"),
					EffectName = "HorFlipping",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("ClockWise", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Delay", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Flips", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Center", typeof(FXPropertyPosition), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("1f656fff-44a5-49e6-862d-c9111bd435ab"),
					EffectName = "Floor",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Position", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Rotate", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("f1907236-cb78-4642-b080-9050d0deb04c"),
					EffectName = "FlyText",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("AutoSize", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Fly Orient", typeof(FXPropertyEnum), ControlTypes.Combox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("dca79648-b378-43d5-85ce-b6b0b80904a7"),
					EffectName = "Popping",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Delay", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Center", typeof(FXPropertyPosition), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("77cef85a-e85c-412a-84df-09f014a5a2e4"),
					EffectName = "RogBlur",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Is Vertical", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Fade Length", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Distortion", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Center", typeof(FXPropertyPosition), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("0e4804a6-dc54-4e3e-9c2c-468ea4572b47"),
					EffectName = "RogMatrixZoom",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Center", typeof(FXPropertyPosition), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("5bfb02b0-b83b-475f-a74d-43592edff471"),
					EffectName = "RogZoom",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Center", typeof(FXPropertyPosition), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("755b2845-40e6-49b1-8a6f-d242596a5ad5"),
					EffectName = "RotateText",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("AutoSize", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Rotate Orient", typeof(FXPropertyEnum), ControlTypes.Combox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("2c5c7706-36b8-4d98-b2e1-36141801d90a"),
					EffectName = "Space",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Tilt", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Rotate", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("ebe8ec9d-d374-4708-bd66-250bf2f4edd8"),
					EffectName = "Spherical",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Curve", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("97c1319f-a121-4e3c-959e-c077b40776cd"),
					EffectName = "Spinning",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Delay", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Rotation", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Radius", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Center", typeof(FXPropertyPosition), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("481c4a28-9147-4bbd-bce9-472b2bd4714d"),
					EffectName = "StaticText",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("AutoSize", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Background Color", typeof(FXPropertyColor), ControlTypes.ColorSelector),
						new PropertyControl("Background Opacity", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("db530e53-883d-4423-aefb-ffb1fede8465"),
					EffectName = "Subtitle",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("AutoSize", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Background Color", typeof(FXPropertyColor), ControlTypes.ColorSelector),
						new PropertyControl("Background Opacity", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("7e0ebe63-690b-4deb-a2ba-58c221375a8d"),
					EffectName = "SingleLineStaticText",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("AutoSize", typeof(FXPropertyBool), ControlTypes.Checkbox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("595e1567-4f6b-4201-b68f-fec96e0924aa"),
					EffectName = "StraightScroller",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Position", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("3c7ea755-5f1c-40b1-915b-6795bf664e46"),
					EffectName = "TypewriterText",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("AutoSize", typeof(FXPropertyBool), ControlTypes.Checkbox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("5f4e0538-729a-498b-8067-3c5dda4875f2"),
					EffectName = "WaveScroller",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Amplitude", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Wave Length", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Bend", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Shift", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("0739da2b-53ed-4c4c-8f40-987f4933c06c"),
					EffectName = "WaveText",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("AutoSize", typeof(FXPropertyBool), ControlTypes.Checkbox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("6c157924-ccb1-4374-bbfc-7adaf135c480"),
					EffectName = "ZoomText",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Transparency", typeof(FXPropertyDouble), ControlTypes.SlidableEditBox),
						new PropertyControl("Grow Time", typeof(FXPropertyDouble), ControlTypes.SlidableEditBox),
						new PropertyControl("Vanish Time", typeof(FXPropertyDouble), ControlTypes.SlidableEditBox),
						new PropertyControl("Start Scale", typeof(FXPropertyDouble), ControlTypes.SlidableEditBox),
						new PropertyControl("Middle Scale", typeof(FXPropertyDouble), ControlTypes.SlidableEditBox),
						new PropertyControl("End Scale", typeof(FXPropertyDouble), ControlTypes.SlidableEditBox),
						new PropertyControl("Zoom Center", typeof(FXPropertyPosition), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("8fb52fe4-509a-4227-9d46-2a3fff4e1081"),
					EffectName = "3DSpace",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Random", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Fade Type", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("Delay", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Prelude", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Center", typeof(FXPropertyPosition), ControlTypes.SlidableEditBox),
						new PropertyControl("Camera", typeof(FXPropertyPosition), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("08a2fd53-eb8c-4754-90f4-9febdd13a490"),
					EffectName = "Alien Landing",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Random", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Delay", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Prelude", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid("ab8866fc-9bae-4363-8b2c-dbe83961bd1f"),
					EffectName = "Falling",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Random", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Delay", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Prelude", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
                },
				new EffectControl
				{
					Guid = new Guid ("9476f69f-eaf4-490e-98ec-071ba6ff489d"),
					EffectName = "FogText",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Smooth", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Delay", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Prelude", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("15b9d1e2-0cde-430d-b5a6-8328a55e337e"),
					EffectName = "JumpText",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Delay", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Prelude", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Angle", typeof(FXPropertyLong), ControlTypes.SlidableEditBoxEx),
						new PropertyControl("Center", typeof(FXPropertyPosition), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("30092bf9-f9a3-4f93-aced-ae0c28fdf38b"),
					EffectName = "NervousText",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Random", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Fade", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Fade Type", typeof(FXPropertyEnum), ControlTypes.Combox),																								
						new PropertyControl("Speed", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),																												
						new PropertyControl("Fade Percent", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("7774c875-6df3-482f-ac4c-d63864437fb3"),
					EffectName = "PathText",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Path", typeof(FXPropertyEnum), ControlTypes.Combox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("d42e8ab5-b41b-457e-bf88-258d99dc008c"),
					EffectName = "RotateScaleText",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Direction", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("Random", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Fade Type", typeof(FXPropertyEnum), ControlTypes.Combox),																								
						new PropertyControl("Delay", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),																												
						new PropertyControl("Prelude", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("StartAngle", typeof(FXPropertyLong), ControlTypes.SlidableEditBoxEx),
						new PropertyControl("EndAngle", typeof(FXPropertyLong), ControlTypes.SlidableEditBoxEx),						
						new PropertyControl("Center", typeof(FXPropertyPosition), ControlTypes.SlidableEditBox)						
					}
				},
				new EffectControl
				{
					Guid = new Guid ("a42c5b58-e204-48d3-a38f-be69111400d8"),
					EffectName = "TensionText",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Random", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Fade Type", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("Delay", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),																												
						new PropertyControl("Prelude", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("ded96ba6-2e88-44b8-83b4-0ddb6babd4bf"),
					EffectName = "VanishText",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Text; Font", typeof(FXPropertyText), ControlTypes.Text),
						new PropertyControl("Random", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Static", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl("Fade Type", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("Delay", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),																												
						new PropertyControl("Prelude", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("9feac559-c6dc-4e10-833d-923eda990514"),
					EffectName = "Slice",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Direction", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("Slice", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Delay", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("d4d2bdd3-59cb-49ca-bee2-0f16b47d2da7"),
					EffectName = "Spin Slice",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Direction", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("Slice", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Delay", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Spinning", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid("5d4d406f-4314-43aa-a7c3-090351e39c39"),
					EffectName = "Split",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Direction", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("First", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("Second", typeof(FXPropertyEnum), ControlTypes.Combox)
					}
				},
				new EffectControl
				{
					Guid = new Guid("237016a1-f1e4-4e05-8afc-60f5169701ca"),
					EffectName = "Slide In",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Direction", typeof(FXPropertyEnum), ControlTypes.Combox)
					}
				},
				new EffectControl
				{
					Guid = new Guid("581f1f8e-7dc8-4ece-82ef-55540d9f3675"),
					EffectName = "Slide Out",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Direction", typeof(FXPropertyEnum), ControlTypes.Combox)
					}
				},
				new EffectControl
				{
					Guid = new Guid("c074d055-1e8b-48a5-826d-3cdcf903cbf5"),
					EffectName = "Separate Slide",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Direction ", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("Reverse", typeof(FXPropertyBool), ControlTypes.Checkbox)
					}
				},
				new EffectControl
				{
					Guid = new Guid("13029f2e-674e-455f-b79e-a61efdf65727"),
					EffectName = "Push",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Direction", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("First", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("Second", typeof(FXPropertyEnum), ControlTypes.Combox)
					}
				},
				new EffectControl
				{
					Guid = new Guid("ae5f07e7-8a3c-45e7-a07e-911d08dc6f76"),
					EffectName = "Blind",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Direction", typeof(FXPropertyEnum), ControlTypes.Combox)
					}
				},
				new EffectControl
				{
					Guid = new Guid("d8f1f733-577e-44cd-b626-66df6458ce62"),
					EffectName = "Zoom fade",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Reverse", typeof(FXPropertyBool), ControlTypes.Checkbox)
					}
				},		
				new EffectControl
				{
					Guid = new Guid("655fb007-25ca-489e-ba2d-4c06b67769a7"),
					EffectName = "Pixelate",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Size", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid("469eefdc-326f-40a0-b593-8ad690f48091"),
					EffectName = "Blur fade",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Direction", typeof(FXPropertyEnum), ControlTypes.Combox)
					}
				},
				new EffectControl
				{
					Guid = new Guid("a8cf75e6-b1fb-4061-a636-b9f8fc91154f"),
					EffectName = "Displace fade",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Distortion", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("6ff8fdb3-ba0c-493a-a125-70909ae85c25"),
					EffectName = "Paper Roll",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Direction", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("Fold Size", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
					}
				},
				new EffectControl
				{
					Guid = new Guid ("91520749-7f7c-4f44-9399-f7409ae17cff"),
					EffectName = "Page Turn",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Frequency", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Amount", typeof(FXPropertyLong), ControlTypes.Combox),
					}
				},
				new EffectControl
				{
					Guid = new Guid ("ddc7c0ce-132b-4618-b9f8-8569999ffcfc"),
					EffectName = "Rotate",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Rotation", typeof(FXPropertyEnum), ControlTypes.Combox),
					}
				},
				new EffectControl
				{
					Guid = new Guid ("3f4e5f97-0d10-4b38-b26f-0930d414a8c8"),
					EffectName = "Spiral",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Density", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Length", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Twist", typeof(FXPropertyLong), ControlTypes.Slider),
					}
				},
				new EffectControl
				{
					Guid = new Guid ("09e73934-475d-475f-acdc-ab80359e6a09"),
					EffectName = "Star",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Density", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Length", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
					}
				},
				new EffectControl
				{
					Guid = new Guid ("b3ae291d-f02c-4e58-92c9-b430001108a5"),
					EffectName = "Burn In",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Smoothness", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Regularity", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("cb71354c-c152-4d23-a183-bf5e4119a9ee"),
					EffectName = "Dots",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Smoothness", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Dots", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Delay", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("003991c0-9791-4ff5-8b9f-2e520fe3b316"),
					EffectName = "Linear Wipe",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Direction", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("Feather", typeof(FXPropertyEnum), ControlTypes.Combox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("af7a8243-3057-41b6-8f2d-a07d65d7466e"),
					EffectName = "Jalousie",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Direction", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("Smoothness", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Divisions", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Delay", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("8b74b08d-eed3-49f2-9425-39bb007db118"),
					EffectName = "Checkerboard",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Smoothness", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("Block Size", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("3d97f3c0-2852-4afe-9bfd-10bfc3eaa6b3"),
					EffectName = "Popping Square",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Direction", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("Type", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("Block Size", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Delay", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
						new PropertyControl("Speed", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("34e7291c-b736-4f04-a587-c06791e57b60"),
					EffectName = "Slime",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl("Drop", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("51c2cb43-d7ce-422f-ab61-7221d20c656c"),
					EffectName = "Wave Fall",
					PropertyControl = new PropertyControl[] 
					{
						new PropertyControl("Direction", typeof(FXPropertyEnum), ControlTypes.Combox),
						new PropertyControl("Amplitude", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("f54448a7-c1ec-4c87-8160-b3e9e604a9c5"),
					EffectName = "Melt Down",
					PropertyControl = new PropertyControl[] 
					{
						new PropertyControl("Intensity", typeof(FXPropertyEnum), ControlTypes.Combox)
					}
				},
				new EffectControl
				{
					Guid = new Guid ("237D916C-CFCC-47A8-A6FD-717680A51ACD"),
					EffectName = "Crossfade with Mask",
					PropertyControl = new PropertyControl[]
					{
						new PropertyControl ("File Path", typeof(FXPropertyFrame), ControlTypes.Text),
						new PropertyControl ("Invert", typeof(FXPropertyBool), ControlTypes.Checkbox),
						new PropertyControl ("Smoothness", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
					}
				},
                new EffectControl
                {
                    Guid = new Guid("A0437D64-C321-4703-AE63-BEEC8A80F433"),
                    EffectName = "NoiseReduction",
                    PropertyControl = new PropertyControl[]
                    {
						new PropertyControl ("Residual Output", typeof(FXPropertyBool), ControlTypes.Unknown),
                        new PropertyControl ("Maximum Noise Loudness", typeof(FXPropertyLong), ControlTypes.Unknown),
                        new PropertyControl ("Minimum Sample Blocks", typeof(FXPropertyLong), ControlTypes.Unknown),
                        new PropertyControl ("Floor Gain", typeof(FXPropertyDouble), ControlTypes.Unknown),
                        new PropertyControl ("Reduction Level", typeof(FXPropertyDouble), ControlTypes.SlidableEditBox)
                    }
                },
                new EffectControl
                {
                    Guid = new Guid("1DF13AAF-699A-48A6-9E4A-B8497023C7CC"),
                    EffectName = "Compressor",
                    PropertyControl = new PropertyControl[]
                    {
                        new PropertyControl ("Attack Time", typeof(FXPropertyDouble), ControlTypes.EditBox|ControlTypes.Slider),
                        new PropertyControl ("Release Time", typeof(FXPropertyDouble), ControlTypes.EditBox|ControlTypes.Slider),
                        new PropertyControl ("Threshold", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
                        new PropertyControl ("Ratio", typeof(FXPropertyDouble), ControlTypes.SlidableEditBox)
                    }
                },
                new EffectControl
                {
                    Guid = new Guid("DE19C724-2CB3-463C-B633-15E06B07E9F5"),
                    EffectName = "NoiseGate",
                    PropertyControl = new PropertyControl[]
                    {
                        new PropertyControl ("Attack Time", typeof(FXPropertyDouble), ControlTypes.EditBox|ControlTypes.Slider),
                        new PropertyControl ("Release Time", typeof(FXPropertyDouble), ControlTypes.EditBox|ControlTypes.Slider),
                        new PropertyControl ("Threshold", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
                    }
                },
                new EffectControl
                {
                    Guid = new Guid("6F20E338-CDEC-4DEB-92C0-535061FF38F0"),
                    EffectName = "Reverb",
                    PropertyControl = new PropertyControl[]
                    {
                        new PropertyControl ("Reverb Time", typeof(FXPropertyDouble), ControlTypes.EditBox|ControlTypes.Slider),
                        new PropertyControl ("Room Size", typeof(FXPropertyDouble), ControlTypes.EditBox|ControlTypes.Slider),
                        new PropertyControl ("Brightness", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
                        new PropertyControl ("Dry Gain", typeof(FXPropertyDouble), ControlTypes.SlidableEditBox),
                        new PropertyControl ("Wet Gain ", typeof(FXPropertyDouble), ControlTypes.SlidableEditBox)
                    }
                },
                new EffectControl
                {
                    Guid = new Guid("F8026B89-F3EC-41B3-936B-82220B17C695"),
                    EffectName = "Vintage",
                    PropertyControl = new PropertyControl[]
                    {
                        new PropertyControl ("Sampling Rate", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
                        new PropertyControl ("Bit Depth", typeof(FXPropertyLong), ControlTypes.SlidableEditBox)
                    }
                },
                new EffectControl
                {
                    Guid = new Guid("4489A9FC-8DB8-419E-B80E-5CF2D0E196D9"),
                    EffectName = "DeEsser",
                    PropertyControl = new PropertyControl[]
                    {
                        new PropertyControl ("Attack Time", typeof(FXPropertyDouble), ControlTypes.EditBox|ControlTypes.Slider),
                        new PropertyControl ("Release Time", typeof(FXPropertyDouble), ControlTypes.EditBox|ControlTypes.Slider),
                        new PropertyControl ("Threshold", typeof(FXPropertyLong), ControlTypes.SlidableEditBox),
                        new PropertyControl ("Attenuation", typeof(FXPropertyDouble), ControlTypes.SlidableEditBox)
                    }
                },
			};

		/// <summary>
		/// Describes one editable property of an effect: its display name, the property class a
		/// caller must pass to match it, and the control to use. It is a private nested struct, so
		/// its internal fields are reachable only inside EffectControlHelper. The table stores
		/// these descriptors by value inside each row's array. Copying a descriptor copies its
		/// three fields, and the Type and string it holds are shared references.
		/// </summary>
		struct PropertyControl
		{
			/// <summary>
			/// Compared with == against the caller's Type in GetEffectControlType. For runtime Type
			/// objects this is an exact-type test: a subclass or base class of the stored type does
			/// not match. The lookup therefore returns Unknown unless the caller passes the very
			/// same Type, for example typeof(FXPropertyLong) for a slot recorded as FXPropertyLong.
			/// Changing a slot's type here changes which callers get a control back for that
			/// position.
			/// </summary>
			internal Type PropertyType ;
			/// <summary>
			/// Display text only. The lookup never reads it, so renaming a property here, or
			/// changing its spacing or punctuation, changes no result of GetEffectControlType. Two
			/// descriptors in one row may carry the same name without affecting matching, because
			/// only their positions and types are used.
			/// </summary>
			internal string PropertyName ;
			/// <summary>
			/// The value returned for a match. Some rows store a bitwise OR of members, for example
			/// EditBox|Slider for both properties of Brightness &amp; Contrast. The returned value
			/// is then that combined value, not either member alone. A caller comparing the result
			/// with == against Slider or EditBox gets false for those rows. Rows can also store
			/// Unknown, which makes a found slot look the same as a miss.
			/// </summary>
			internal ControlTypes ControlType ;

			/// <summary>
			/// The arguments arrive in the order name, type, control, while the fields are declared
			/// type, name, control. Every call in the table follows the argument order, so a new
			/// entry must pass the display string first, then a typeof expression, then the
			/// ControlTypes value. Swapping the first two arguments would not compile, because a
			/// string is not a Type.
			/// </summary>
			internal PropertyControl(string propertyName, Type type, ControlTypes controlType)
			{
				// An explicit struct constructor in C# must leave every field definitely assigned
				// before it returns. Assigning all three here keeps each descriptor fully defined,
				// so later reads in the lookup never see a field that was left out.
				PropertyName = propertyName ;
				// Stores the Type object passed by the table, for example typeof(FXPropertyColor)
				// for Alpha Glow's Color. This is the exact value the lookup later compares with
				// == against the caller's type argument.
				PropertyType = type ;
				// Stored unchanged. A combined flag value such as EditBox|Slider is kept as one
				// value and not split into its members, so the lookup hands the whole combination
				// back to the caller.
				ControlType = controlType ;
			}
		}

		/// <summary>
		/// One table row: an effect Guid, a display name, and the ordered property descriptors. It
		/// has no constructor and is built with object initializers in _effectControlTable. A field
		/// left out of an initializer would stay at its default. A row without PropertyControl
		/// would therefore hold null, and the Length test in the lookup would throw once that row's
		/// Guid matched. Each row in the table sets all three fields.
		/// </summary>
		struct EffectControl
		{
			/// <summary>
			/// The key compared with == against the caller's id, which for Guid is a value
			/// comparison of all 16 bytes. The field shares its name with System.Guid. C# resolves
			/// Guid = new Guid(...) in the initializers with the left side as this field and the
			/// right side as the type, so the name clash compiles as intended.
			/// </summary>
			internal Guid Guid ;
			/// <summary>
			/// The readable name of the row. Like PropertyName, it is not consulted by
			/// GetEffectControlType, so two rows could share a name without affecting any lookup;
			/// only the Guid identifies a row.
			/// </summary>
			internal string EffectName ;
			/// <summary>
			/// Ordered descriptors, where the array index is the index argument of
			/// GetEffectControlType. For example, for Drop Shadow, index 3 is Light Source with
			/// FXPropertyDouble and ControlDial, and index 4 is Distance with FXPropertyDouble and
			/// SlidableEditBox. The field has the same name as its element type. C# allows this and
			/// picks the field or the type from context, as the initializers in the table show.
			/// </summary>
			internal PropertyControl[] PropertyControl ;
		}

		/// <summary>
		/// Returns the control for slot index of effect id, provided type is exactly the property
		/// class recorded for that slot. Worked example with Alpha Glow's Guid: index 1 with
		/// typeof(FXPropertyLong) reaches Amount and returns SlidableEditBox. Index 1 with
		/// typeof(FXPropertyBool) returns Unknown, because slot 1 is FXPropertyLong. Index 4
		/// returns Unknown, because that row has four entries, 0 to 3. A null type never equals a
		/// stored type, so it yields Unknown. Index must be zero or more: a negative value passes
		/// the upper-bound test, and the array read then throws IndexOutOfRangeException.
		/// </summary>
		static public ControlTypes GetEffectControlType (Guid id, int index, Type type)
		{
			// A linear scan in table order, repeated on every call with no cache or dictionary, so
			// the cost grows with the number of rows. Each iteration copies the row struct into c.
			// The copy shares the row's PropertyControl array reference, so no descriptor arrays
			// are duplicated. Rows near the end of the table, such as the audio effects, are
			// reached only after every earlier row has been tested.
			foreach (EffectControl c in _effectControlTable)
			{
				// The && chain short-circuits from left to right. A row whose Guid differs is
				// skipped before its array is touched, and the Length test runs before the element
				// is read. An index past the end of the matching row therefore causes no
				// exception, only a skip. If several rows shared a Guid, a row whose slot or type
				// failed would be passed over, and a later row could still answer. The first full
				// match returns immediately.
				if (id == c.Guid && index < c.PropertyControl.Length && c.PropertyControl[index].PropertyType == type)
					return c.PropertyControl[index].ControlType ;
			}
		
			// Reached when no row matched: the Guid is not in the table, the index is too large
			// for the row, or the type differs from the one stored. Some rows also store Unknown,
			// for example four of the five NoiseReduction entries. This result alone therefore
			// does not show whether the Guid and slot were found; it only shows that no specific
			// control is recorded.
			return ControlTypes.Unknown ;
		}
	}
}
