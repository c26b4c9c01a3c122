/*
 * Shows a two-option radio group, with the History button at the top and the Temperature button 4
 * units below it, each as wide as the parent. Each button is tagged with its Action value. Outside
 * code reads the selection through RadioGroup, and it can size this view with
 * MinimumRequiredHeight.
 */
using System;
using Xamarin.Forms;

using GC_XamarinLib;

using i18n = GC_XamarinLib.i18n;

namespace ObtaRo
{
    public class TempGroupHistory : RelativeLayout, IRadioGroupContainer
    {
        /// <summary>
        /// Temp and History are the values given to the two buttons as their final constructor
        /// argument.
        /// </summary>
        public enum Action { Temp, Groups, History };

        Font ButtonFont;
        double Spacing;
        RadioGroup radioGroup;
        SelectorButton Temp, History;
        public TempGroupHistory(Color textColour, Font buttonFont)
        {
            this.ButtonFont = buttonFont;

            this.Temp = new SelectorButton(i18n.Translate("preview.temperature.temperature"), textColour, buttonFont, Action.Temp);
            this.History = new SelectorButton(i18n.Translate("panel.history"), textColour, buttonFont, Action.History);

            radioGroup = new RadioGroup(true, Temp, History);

            // The 4-unit gap in this constraint must stay in step with the 4 that
            // MinimumRequiredHeight adds.
            Children.Add(Temp,
                xConstraint: Constraint.Constant(0),
                yConstraint: RelativeConstraint.layout_below(History, 4),
                widthConstraint: Constraint.RelativeToParent((parent) => {return parent.Width;})
                );

            Children.Add(History,
                xConstraint: Constraint.Constant(0),
                yConstraint: Constraint.Constant(0),
                widthConstraint: Constraint.RelativeToParent((parent) => {return parent.Width;})
                );
        }

        

		/// <summary>
		/// For example, two buttons that each need 30 units give 30 + 4 + 30 = 64.
		/// </summary>
		public double MinimumRequiredHeight()
		{
            // Adds the 4 that Temp is laid out below History.
            return Temp.RequiredHeight() + 4 + History.RequiredHeight();
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
		}


        /// <summary>
        /// Returns the group made in the constructor, which the filter panel subscribes to.
        /// </summary>
        public RadioGroup RadioGroup
        {
            get { return radioGroup; }
        }
    }
}
