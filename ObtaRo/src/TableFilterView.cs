/*
 * Edits a TableFilterView.Settings object from a panel hosted in a SlideInMenu. The panel has four
 * radio groups for row filtering (classification, blocks, periods, groups) and three switches for
 * column sections. The constructor builds the layout and copies the settings into the controls. A
 * pick in one group clears the other three, so at most one row filter is selected. The settings
 * object is written only when Done is pressed, and then the parent menu closes. Clear resets the
 * controls to the defaults but saves nothing.
 */
using System;
using GC_XamarinLib;
using Xamarin.Forms;

namespace ObtaRo
{
	public class TableFilterView : RelativeLayout
	{
		private const double HorizontalIndent	= 10.0				;
		private const double DividerSpacing		= 10.0				;

		public const double SpaceAfterHeading	=	5.0				;
		public const double ButtonPadding		=	2.0				;
		public const double DividerHeight		=	1.0				;

		/// <summary>
		/// Read only while the constructor builds the dividers, so changing it afterwards does not
		/// recolour them.
		/// </summary>
		public Color DividerColour					= Color.Gray	;

		private Switch BasicDataSwitch				= new Switch()	;
		private Switch PhysicalPropertiesSwitch		= new Switch()	;
		private Switch AtomDataSwitch				= new Switch()	;

		public ClassificationPhone ClassificationGroup	;
		public PeriodsPhone Periods						;
		public GroupsPhone Groups						;
		public Blocks Blocks							;

		private Settings FilterSettings			;

		/// <summary>
		/// All three switches are placed to the right of this label, so they share one x position;
		/// it is also the label of the physical-properties row.
		/// </summary>
		private LabelPlus LongestLabel			;

		private int SelectedGroup				;
		/// <summary>
		/// While true, ClearSelection leaves every group untouched.
		/// </summary>
		private bool DisableSelectionUpdates	;

		public TableFilterView(Color textColour, Font headingFont, Font regularFont, Settings filterSettings)
		{
			// On an iPhone the buttons sit 20 from the top instead of AppGeneral.TopIndent.
			bool isIPhone = AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone && Device.OS == TargetPlatform.iOS;

			FilterSettings = filterSettings;

			Font titleFont = headingFont.WithSize(headingFont.FontSize * 1.4);

			// setup the page heading
			LabelPlus headingLabel = new LabelPlus()
			{
				Text		= i18n.Translate("menus.tableFilter.filterTableRows"),
				Font		= titleFont,
				TextColor	= textColour
			};

			SelectorButton okButton = new SelectorButton(i18n.Translate("menus.settings.done"), textColour, regularFont, null, false);
			okButton.WidthRequest = 100;
			Children.Add(okButton, RelativeConstraint.layout_align_parent_right(okButton.WidthRequest, HorizontalIndent), Constraint.Constant(isIPhone ? 20 : AppGeneral.TopIndent));
			okButton.Clicked += HandleDoneClicked;

			SelectorButton clearButton = new SelectorButton(i18n.Translate("menus.tableFilter.clear"), textColour, regularFont, null, false);
			clearButton.WidthRequest = 100;
			// Clear is placed to the left of Done, offset by its own width plus the indent.
			Children.Add(clearButton, RelativeConstraint.layout_toLeftOf(okButton, clearButton.WidthRequest + HorizontalIndent), Constraint.Constant(isIPhone ? 20 : AppGeneral.TopIndent));
			clearButton.Clicked += HandleClearClicked;

			RelativeLayout divider1 = new RelativeLayout();
			divider1.BackgroundColor = DividerColour;

			Children.Add(divider1, Constraint.Constant(HorizontalIndent), RelativeConstraint.layout_below(okButton, HorizontalIndent), RelativeConstraint.layout_match_parent_width(HorizontalIndent * 2), Constraint.Constant(DividerHeight));

			ScrollViewPlus scrollView = new ScrollViewPlus();
			// The scroll view's height is the parent height minus the divider's bottom edge:
			// parent 800 with the divider at Y 70 gives 729.
			Children.Add(scrollView, Constraint.Constant(HorizontalIndent), RelativeConstraint.layout_below(divider1, HorizontalIndent), RelativeConstraint.layout_match_parent_width(HorizontalIndent * 2), Constraint.RelativeToView(divider1, (parent, sibling) => parent.Height - sibling.Y - sibling.Height));

			// Scrollable content; each section is anchored below the one before it, so inserting a
			// section means re-anchoring the next one.
			RelativeLayout layoutParent = new RelativeLayout();
			layoutParent.Children.Add(headingLabel, Constraint.Constant(0), Constraint.Constant(0), RelativeConstraint.layout_match_parent_width());

			ClassificationGroup = new ClassificationPhone(textColour, headingFont, regularFont, true);
			layoutParent.Children.Add(ClassificationGroup, Constraint.Constant(0), RelativeConstraint.layout_below(headingLabel, HorizontalIndent), RelativeConstraint.layout_match_parent_width());

			Blocks = new Blocks(textColour, headingFont, regularFont, true);
			layoutParent.Children.Add(Blocks, Constraint.Constant(0), RelativeConstraint.layout_below(ClassificationGroup, HorizontalIndent), RelativeConstraint.layout_match_parent_width());

			Periods = new PeriodsPhone(textColour, headingFont, regularFont);
			layoutParent.Children.Add(Periods, Constraint.Constant(0), RelativeConstraint.layout_below(Blocks, HorizontalIndent), RelativeConstraint.layout_match_parent_width());

			Groups = new GroupsPhone(textColour, headingFont, regularFont);
			layoutParent.Children.Add(Groups, Constraint.Constant(0), RelativeConstraint.layout_below(Periods, HorizontalIndent), RelativeConstraint.layout_match_parent_width());

			RelativeLayout divider2 = new RelativeLayout();
			divider2.BackgroundColor = DividerColour;
			layoutParent.Children.Add(divider2, Constraint.Constant(0), RelativeConstraint.layout_below(Groups, DividerSpacing * 2), RelativeConstraint.layout_match_parent_width(), Constraint.Constant(DividerHeight));

			LabelPlus headingLabel2 = new LabelPlus()
			{
				Text		= i18n.Translate("menus.tableFilter.filterTableColumns"),
				Font		= titleFont,
				TextColor	= textColour
			};
			layoutParent.Children.Add(headingLabel2, Constraint.Constant(0), RelativeConstraint.layout_below(divider2, HorizontalIndent), null, null);
			View lastView = headingLabel2;

			LongestLabel = new LabelPlus()
			{
				Text		= i18n.Translate("menus.settings.physicalProperties"),
				Font		= headingFont,
				TextColor	= textColour
			};

			// Builds three label-and-switch rows, each label 20 below the previous view; lastView
			// carries that anchor forward.
			for(int i = 0;i < 3;++i)
			{
				LabelPlus label = null;
				Switch switchControl = null;

				switch(i)
				{
				case 0:
					label = new LabelPlus()
					{
						Text		= i18n.Translate("menus.settings.basicFacts"),
						Font		= headingFont,
						TextColor	= textColour
					};
					switchControl = BasicDataSwitch;
					break;

				case 1:
					// Reusing LongestLabel makes this row's label the same view the switches align
					// against.
					label = LongestLabel;
					switchControl = PhysicalPropertiesSwitch;
					break;

				case 2:
					label = new LabelPlus()
					{
						Text		= i18n.Translate("menus.settings.atomData"),
						Font		= headingFont,
						TextColor	= textColour
					};
					switchControl = AtomDataSwitch;
					break;
				}

				switchControl.MinimumWidthRequest = 100;

				layoutParent.Children.Add(label, Constraint.Constant(20), RelativeConstraint.layout_below(lastView, 20));
				// Each switch is 100 wide, 20 right of LongestLabel, and top-aligned with its own
				// row label.
				layoutParent.Children.Add(switchControl, RelativeConstraint.layout_toRightOf(LongestLabel, 20), RelativeConstraint.layout_alignTop(label), Constraint.Constant(100));

				lastView = label;
			}

			BoxView padding = new BoxView();
			// A zero-height box 30 below the last row gives the scroll content space at the
			// bottom.
			layoutParent.Children.Add(padding, Constraint.Constant(0), RelativeConstraint.layout_below(lastView, 30), RelativeConstraint.layout_match_parent_width(), Constraint.Constant(0));

			scrollView.Content = layoutParent;
			scrollView.IsClippedToBounds = true;

			// One handler serves all four groups, so a selection in any group clears the others.
			ClassificationGroup.RadioGroup.RadioSelectionChanged += HandleRadioSelectionChanged;
			Periods.RadioGroup.RadioSelectionChanged += HandleRadioSelectionChanged;
			Blocks.RadioGroup.RadioSelectionChanged += HandleRadioSelectionChanged;
			Groups.RadioGroup.RadioSelectionChanged += HandleRadioSelectionChanged;

			// init the UI with the currently saved settings
			ReflectSettingsInUI();
		}

		/// <summary>
		/// Resets the controls to the defaults of a new Settings, with no filter and every column
		/// section on. FilterSettings keeps its old values until Done.
		/// </summary>
		private void HandleClearClicked(object sender, EventArgs e)
		{
			ClearSelection(null);
			ClearSelection(ClassificationGroup.RadioGroup);

			BasicDataSwitch.IsToggled			= true;
			PhysicalPropertiesSwitch.IsToggled	= true;
			AtomDataSwitch.IsToggled			= true;
		}

		private void HandleDoneClicked(object sender, EventArgs e)
		{
			// The settings are written before the panel closes.
			ReflectUIInSettings();
			HandleCrossClicked(null, null);
		}

		private void HandleGroupSliderValueChanged(object sender, ValueChangedEventArgs e)
		{
			ClearSelection(null);
		}

		/// <summary>
		/// A null group clears all four groups; otherwise every group except the given one is
		/// cleared.
		/// </summary>
		private void ClearSelection(RadioGroup group)
		{
			if(!DisableSelectionUpdates)
			{
				if(group == null || !group.Equals(ClassificationGroup.RadioGroup))
				{
					ClassificationGroup.RadioGroup.ClearSelection();
				}

				if(group == null || !group.Equals(Periods.RadioGroup))
				{
					Periods.RadioGroup.ClearSelection();
				}

				if(group == null || !group.Equals(Blocks.RadioGroup))
				{
					Blocks.RadioGroup.ClearSelection();
				}

				if(group == null || !group.Equals(Groups.RadioGroup))
				{
					Groups.RadioGroup.ClearSelection();
				}
			}
		}

		private void HandleRadioSelectionChanged(RadioGroup group, SelectorButton newSelection, SelectorButton previousSelection)
		{
			// Only the group that changed is needed; the new and previous buttons are ignored.
			ClearSelection(group);
		}

		private void HandleCrossClicked(object sender, EventArgs e)
		{
			((SlideInMenu)Parent).Close();
		}

		/// <summary>
		/// A null Filter leaves every group unselected. Otherwise FilterArg must hold an enum value
		/// that is the Action of a button in the matching group.
		/// </summary>
		private void ReflectSettingsInUI()
		{
			if(FilterSettings.Filter != null)
			{
				switch(FilterSettings.Filter.Value)
				{
				case Settings.FilterType.Classification:
					ClassificationGroup.RadioGroup.SelectButtonWithAction((Enum)FilterSettings.FilterArg);
					break;

				case Settings.FilterType.Block:
					Blocks.RadioGroup.SelectButtonWithAction((Enum)FilterSettings.FilterArg);
					break;

				case Settings.FilterType.Period:
					Periods.RadioGroup.SelectButtonWithAction((Enum)FilterSettings.FilterArg);
					break;

				case Settings.FilterType.Group:
					Groups.RadioGroup.SelectButtonWithAction((Enum)FilterSettings.FilterArg);
					break;
				}
			}

			BasicDataSwitch.IsToggled			= FilterSettings.BasicData;
			PhysicalPropertiesSwitch.IsToggled	= FilterSettings.PhysicalProperties;
			AtomDataSwitch.IsToggled			= FilterSettings.AtomData;
		}

		private void ReflectUIInSettings()
		{
			// A CurrentIndex of -1 means no selection. If several groups had one, the order here
			// decides: Classification, then Block, Period, Group. Example: only Periods selected
			// gives Filter = Period and FilterArg = that button's Action.
			if(ClassificationGroup.RadioGroup.CurrentIndex != -1)
			{
				FilterSettings.Filter		= Settings.FilterType.Classification;
				FilterSettings.FilterArg	= ClassificationGroup.RadioGroup.CurrentlySelectedButton.Action;
			}
			else if(Blocks.RadioGroup.CurrentIndex != -1)
			{
				FilterSettings.Filter		= Settings.FilterType.Block;
				FilterSettings.FilterArg	= Blocks.RadioGroup.CurrentlySelectedButton.Action;
			}
			else if(Periods.RadioGroup.CurrentIndex != -1)
			{
				FilterSettings.Filter		= Settings.FilterType.Period;
				FilterSettings.FilterArg	= Periods.RadioGroup.CurrentlySelectedButton.Action;
			}
			else if(Groups.RadioGroup.CurrentIndex != -1)
			{
				FilterSettings.Filter		= Settings.FilterType.Group;
				FilterSettings.FilterArg	= Groups.RadioGroup.CurrentlySelectedButton.Action;
			}
			else
			{
				// No selection in any group stores no row filter.
				FilterSettings.Filter		= null;
				FilterSettings.FilterArg	= null;
			}

			FilterSettings.BasicData			= BasicDataSwitch.IsToggled;
			FilterSettings.PhysicalProperties	= PhysicalPropertiesSwitch.IsToggled;
			FilterSettings.AtomData				= AtomDataSwitch.IsToggled;
		}

		/// <summary>
		/// The defaults mean no row filter and every column section shown. The object is edited in
		/// place, so whoever passed it in sees the changes after Done.
		/// </summary>
		public class Settings
		{
			public enum FilterType
			{
				Classification,
				Block,
				Period,
				Group
			};

			public FilterType? Filter	= null;
			/// <summary>
			/// Holds the Action of the selected radio button, stored as object and cast back to
			/// Enum when the UI is restored.
			/// </summary>
			public object FilterArg		= null;

			public bool BasicData			= true;
			public bool PhysicalProperties	= true;
			public bool AtomData			= true;

			public Settings()
			{
			}
		}
	}
}
