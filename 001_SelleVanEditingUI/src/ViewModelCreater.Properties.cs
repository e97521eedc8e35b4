using System;
using SelleVan.Common;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The property rows of the property panel: one row a property of an effect, title or transition,
    /// or one row for the whole effect where the effect has a panel of its own.
    /// </summary>
    public static partial class ViewModelCreater
    {
        /// <summary>
        /// The row for one property, by the kind of the property (the anchor point, position and
        /// rotation of the transform effects have rows of their own); null when no row fits.
        /// </summary>
        public static PropertyBaseViewModel CreatePropertyViewModel(Guid ownerId, int index, FXProperty property, TreeViewItemViewModel parent)
        {
            EffectType effectType = GetEffectType(parent);

            if (property is FXPropertyBool)
            {
                return new BoolPropertyViewModel((FXPropertyBool)property, parent);
            }
            if (property is FXPropertyColor)
            {
                return new ColorPropertyViewModel((FXPropertyColor)property, parent);
            }
            if (property is FXPropertyDouble)
            {
                if (effectType == EffectType.Rotation || effectType == EffectType.Rotate)
                {
                    return new RotationDoublePropertyViewModel((FXPropertyDouble)property, parent);
                }
                return new DoublePropertyEditBoxSliderViewModel((FXPropertyDouble)property, parent);
            }
            if (property is FXPropertyLong)
            {
                return new LongPropertyEditBoxSliderViewModel((FXPropertyLong)property, parent);
            }
            if (property is FXPropertyEnum)
            {
                return new EnumPropertyViewModel((FXPropertyEnum)property, parent);
            }
            if (property is FXPropertyFrame)
            {
                return new FramePropertyViewModel((FXPropertyFrame)property, parent);
            }
            if (property is FXPropertyPosition)
            {
                if (effectType == EffectType.AnchorPoint || effectType == EffectType.EffectAnchorPoint || effectType == EffectType.Anchor)
                {
                    return new AnchorPointPositionPropertyViewModel((FXPropertyPosition)property, parent);
                }
                if (effectType == EffectType.Position || effectType == EffectType.PositionEffect || effectType == EffectType.EffectPosition)
                {
                    return new PositionPositionPropertyViewModel((FXPropertyPosition)property, parent);
                }
                return new PositionPropertyEditBoxViewModel((FXPropertyPosition)property, parent);
            }
            if (property is FXPropertyScale)
            {
                return new ScalePropertyViewModel((FXPropertyScale)property, parent);
            }
            if (property is FXPropertyText)
            {
                return new TextPropertyViewModel((FXPropertyText)property, parent);
            }
            return null;
        }

        /// <summary>
        /// Effects with a panel of their own (speed, stabilization, pillar-box filler, crop) get one row
        /// for the whole effect; null for the others, which get a row per property.
        /// </summary>
        public static PropertyBaseViewModel NeedWrapEffectToProperty(EffectItemViewModel effectItem, TreeViewItemViewModel parent)
        {
            EffectItem effect = effectItem != null ? effectItem.DataModel as EffectItem : null;
            if (effect == null)
            {
                return null;
            }
            if (SelleVan.AssetsManager.EffectGuids.IsFastSlowMotion(effect.NeeGuid))
            {
                return new SpeedPropertyViewModel(effectItem, parent);
            }
            if (SelleVan.AssetsManager.EffectGuids.IsStablizeVideo(effect.NeeGuid))
            {
                return new StabilizeVideoPropertyViewModel(effectItem, parent);
            }
            if (effect.NeeGuid == SelleVan.AssetsManager.EffectGuids.PillarBoxFiller)
            {
                return new PillarBoxFillerPropertyViewModel(effectItem, parent);
            }
            if (effect.EffectType == EffectType.EffectCrop)
            {
                return new CropPropertyViewModel(effectItem, parent);
            }
            return null;
        }

        private static EffectType GetEffectType(TreeViewItemViewModel parent)
        {
            PropertyItemBaseViewModel owner = parent as PropertyItemBaseViewModel;
            EffectItemViewModel effectItem = owner != null ? owner.Model as EffectItemViewModel : null;
            return effectItem != null ? effectItem.EffectType : EffectType.Other;
        }
    }
}
