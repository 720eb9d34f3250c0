/*
 * Combo box layout holding the item and button rectangles and the button state, plus handles for
 * the combo, its edit box and its list.
 */
using System;
using System.Drawing;

namespace OpenApi.API
{
    internal struct PCOMBOBOXINFO
    {
        public int cbSize;
        public Rectangle rcItem;
        public Rectangle rcButton;
        public ComboBoxButtonState stateButton;
        public IntPtr hwndCombo;
        public IntPtr hwndEdit;
        public IntPtr hwndList;
    }
}
