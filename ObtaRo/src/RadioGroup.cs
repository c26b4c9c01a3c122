/*
 * RadioGroup ties a fixed array of SelectorButtons together so that clicking one marks it selected
 * and clears the others. It then reports the change through RadioSelectionChanged with the new and
 * previous buttons. Selection state lives only in each button's IsSelected flag, and CurrentIndex
 * and CurrentlySelectedButton read it back from there. Changing the selection through code goes
 * through the CurrentIndex setter, which also raises the event.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ObtaRo
{
    /// <summary>
    /// Used to group a set of SelectorButtons together so they act like a set of radio buttons
    /// - that is, they marks as selected when clicked and called back when clicked
    /// </summary>
    public class RadioGroup
    {
        public delegate void RadioSelectionChangedHandler(RadioGroup group, SelectorButton newSelection, SelectorButton previousSelection);
        public event RadioSelectionChangedHandler RadioSelectionChanged;

        /// <summary>
        /// When true, clicking the selected button again deselects it and reports a null selection.
        /// </summary>
        bool AllowNullSelection = true;

        private SelectorButton[] Buttons;
        /// <summary>
        /// Updated only when an event handler is attached at the time of the change.
        /// </summary>
        private SelectorButton PreviouslySelectedButton;

        public RadioGroup(bool allowNullSelection, params SelectorButton[] buttons)
        {
            AllowNullSelection = allowNullSelection;
            Buttons = buttons;
            Init();
        }

        /// <summary>
        /// Casts each view to SelectorButton, so a list containing any other view type throws.
        /// </summary>
        public RadioGroup(bool allowNullSelection, IList<View> buttons)
        {
            AllowNullSelection = allowNullSelection;
            Buttons = new SelectorButton[buttons.Count];
            int i = 0;
            foreach (SelectorButton view in buttons)
            {
                Buttons[i] = view;
                i++;
            }
            Init();
        }

        private void Init()
        {
            foreach (SelectorButton button in Buttons)
            {
                button.Clicked += HandleClicked;
            }
        }

        public bool Hide
        {
            set
            {
                foreach (SelectorButton button in Buttons)
                {
                    button.IsVisible = !value;
                }
            }
        }

        /// <summary>
        /// ButtonWasSelected is true when this click newly selects the button. The previous button
        /// is captured before the loop, because the loop changes the IsSelected flags that
        /// CurrentlySelectedButton reads. Clicking an already selected button with
        /// AllowNullSelection false keeps it selected and raises no event.
        /// </summary>
        void HandleClicked(object sender, EventArgs e)
        {
            SelectorButton button = (SelectorButton)sender;
            bool ButtonWasSelected = !button.IsSelected;
            SelectorButton prevSelectedButton = CurrentlySelectedButton;

            // Mark all other buttons as non selected
            foreach (SelectorButton b in Buttons)
            {
                b.IsSelected = (button.Equals(b));
            }

            if (ButtonWasSelected)
            {
                if (RadioSelectionChanged != null)
                {
                    PreviouslySelectedButton = prevSelectedButton;
                    RadioSelectionChanged(this, button, prevSelectedButton);
                }
            }
            else if (AllowNullSelection)
            {
                button.IsSelected = false;
                if (RadioSelectionChanged != null)
                {
                    RadioSelectionChanged(this, null, prevSelectedButton);
                }
            }
        }

        /// <summary>
        /// Get the index of this radio button group... -1 if none selected
        /// </summary>
        public int CurrentIndex
        {
            // Returns the first selected button's position, or -1 when none is selected.
            get
            {
                int index = 0;
                foreach (SelectorButton b in Buttons)
                {
                    if (b.IsSelected)
                    {
                        return index;
                    }
                    index += 1;
                }
                return -1;
            }
            // An out-of-range value deselects every button and reports null. The event fires even
            // when the selection does not change.
            set
            {
                int index = 0;
                SelectorButton newButton = null;
                SelectorButton prevSelectedButton = CurrentlySelectedButton;
                foreach (SelectorButton b in Buttons)
                {
                    if (index == value)
                    {
                        newButton = b;
                        b.IsSelected = true;
                    }
                    else
                    {
                        b.IsSelected = false;
                    }
                    index += 1;
                }
                if (RadioSelectionChanged != null)
                {
                    PreviouslySelectedButton = prevSelectedButton;
                    RadioSelectionChanged(this, newButton, prevSelectedButton);
                }
            }
        }

        public SelectorButton CurrentlySelectedButton
        {
            get
            {
                int index = CurrentIndex;
                if (index != -1)
                {
                    return Buttons[index];
                }
                else
                {
                    return null;
                }
            }
        }

        public SelectorButton PreviousSelection
        {
            get
            {
                return PreviouslySelectedButton;
            }
        }


        /// <summary>
        /// Used to cycle the selection through the buttons, useful for voice buttons
        /// </summary>
        /// <param name="steps"></param>
        public void MoveSelection(int steps)
        {
            // Wraps in both directions. For example, with 4 buttons and index 0, steps -1 gives -1
            // % 4 = -1, which becomes 3. With nothing selected, steps 1 gives index 0.
            int index = (CurrentIndex + steps) % Buttons.Length;
            if (index < 0)
            {
                index += Buttons.Length;
            }
            CurrentIndex = index;
        }

        /// <summary>
        /// Clears the flags without raising RadioSelectionChanged or updating PreviousSelection.
        /// </summary>
        public void ClearSelection()
        {
            foreach (SelectorButton b in Buttons)
            {
                b.IsSelected = false;
            }
        }

        public void SelectButtonWithAction(Enum action)
        {
            int index = GetIndexWithAction(action);
            if (index != -1)
            {
                CurrentIndex = index;
            }
        }

        /// <summary>
        /// Get the index of the button with the specified action, -1 if none found.
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public int GetIndexWithAction(Enum action)
        {
            // Returns the first button whose Action equals the given value, and skips buttons that
            // have no Action.
            int index = 0;
            foreach (SelectorButton button in Buttons)
            {
                if (button.Action != null && button.Action.Equals(action))
                {
                    return index;
                }
                index += 1;
            }
            return -1;
        }
    }
}
