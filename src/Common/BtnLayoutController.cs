/*
 * Keeps a named set of button controls and a grid of slot positions for each page, then moves and
 * styles the buttons from layout rows read through clsConfig. Callers first register each control
 * with AddBtn, which records the control's current Location as the coordinate of one grid slot.
 * They then call SetButtonLayout, which looks up the configured button code for every slot of a
 * page. It moves the matching registered control to that slot's coordinate and shows it, or fills
 * the slot with a copy of a sample control. The font and colour read during layout are kept in
 * fields and returned by the two getters.
 */
using ZENMETOR;
using ZENMETOR.Util;
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ZENMETOR.UI.Window;
using System.Collections;

namespace POPsAPI.Common
{
    public class BtnLayoutController
    {
        #region 멤버 변수
        /// <summary>
        /// Maps each button code to its registered control; keys are unique because AddBtn throws
        /// on a repeated code.
        /// </summary>
        System.Collections.Hashtable htBtns = new System.Collections.Hashtable();
        /// <summary>
        /// Slot coordinates indexed [page, row, column]; a slot never set by AddBtn keeps
        /// Point.Empty, which SetButtonLayout treats as having no slot.
        /// </summary>
        private System.Drawing.Point[, ,] btnLocations;

        private int m_intXLength = 0;
        private int m_intYLength = 0;
        private int m_intZLength = 0;
        private string m_strBusiType = string.Empty;
        private string m_strFormType = string.Empty;

        private Font font;
        private Color color;
        #endregion

        #region 생성자
        /// <summary>
        /// Creates a grid with a single page, so page 0 is the only page index that exists for
        /// AddBtn and SetButtonLayout.
        /// </summary>
        public BtnLayoutController(int _intXLength, int _intYLength, string _strFormType, string _strBusiType)
        {
            m_intXLength = _intXLength;
            m_intYLength = _intYLength;
            m_intZLength = 1;
            m_strFormType = _strFormType;
            m_strBusiType = _strBusiType;
            btnLocations = new Point[1, _intYLength, _intXLength];
        }

        public BtnLayoutController(int _intXLength, int _intYLength, int _intZLength, string _strFormType, string _strBusiType)
        {
            htBtns.Clear();
            m_intXLength = _intXLength;
            m_intYLength = _intYLength;
            m_intZLength = _intZLength;
            m_strFormType = _strFormType;
            m_strBusiType = _strBusiType;
            btnLocations = new Point[_intZLength, _intYLength, _intXLength];

        }

        #endregion

        #region 멤버 함수
        public void SetFormType(string _strFormType)
        {
            m_strFormType = _strFormType;
        }
        public void SetBusiType(string _strBusiType)
        {
            m_strBusiType = _strBusiType;
        }

        /// <summary>
        /// Registers a control under a code on page 0 and stores its present Location as the
        /// coordinate of slot (row Y, column X). A repeated code, or an X or Y at or beyond the
        /// grid size, throws; the control must be a Control or the cast throws.
        /// </summary>
        public void AddBtn(string _strBas_Btn, object _btn, int _intXOrgPosition, int _intYOrgPosition)
        {
            if (htBtns.ContainsKey(_strBas_Btn) || _intXOrgPosition >= m_intXLength || _intYOrgPosition >= m_intYLength || 0 >= m_intZLength)
            {
                throw new Exception("POS Program Exception");
            }
            else
            {
                htBtns.Add(_strBas_Btn, _btn);
                btnLocations[0, _intYOrgPosition, _intXOrgPosition] = ((Control)_btn).Location;
            }
        }

        /// <summary>
        /// Works like the four-argument overload but stores the coordinate on the given page; a
        /// page at or past the page count makes the array write throw IndexOutOfRangeException.
        /// </summary>
        public void AddBtn(string _strBas_Btn, object _btn, int _intXOrgPosition, int _intYOrgPosition, int _intZOrgPosition)
        {
            if (htBtns.ContainsKey(_strBas_Btn) || _intXOrgPosition >= m_intXLength || _intYOrgPosition >= m_intYLength || 0 >= m_intZLength)
            {
                throw new Exception("POS Program Exception");
            }
            else
            {
                htBtns.Add(_strBas_Btn, _btn);
                btnLocations[_intZOrgPosition, _intYOrgPosition, _intXOrgPosition] = ((Control)_btn).Location;
            }
        }

        /// <summary>
        /// Enables or disables a control from the layout row for this form type, business type and
        /// code; with no matching row the control's Enabled state is left as it is. An ENABLECHK of
        /// "1" disables it and any other value enables it.
        /// </summary>
        public void SetButtonEnable(object _btn, string _UniqueCode)
        {
            DataRow[] drP = clsConfig.GetBtnLayoutInfo(m_strFormType, m_strBusiType, _UniqueCode, "1");

            if (drP.Length == 0)
            {
                return;
            }

            if (drP[0]["ENABLECHK"].ToString() == "1")
            {
                ((Control)_btn).Enabled = false;
            }
            else
            {
                ((Control)_btn).Enabled = true;
            }
        }

        /// <summary>
        /// Lays out every page in turn, from 0 to the page count minus one; each pass rereads the
        /// configuration and overwrites the shared font and colour.
        /// </summary>
        public void SetButtonLayout(object _container, bool _bApplyFont, bool _bApplyForeColor, object _defaultSampleControl)
        {
            for (int i = 0; i < m_intZLength; i++)
            {
                SetButtonLayout(_container, _bApplyFont, _bApplyForeColor, _defaultSampleControl, i);
            }
        }

        /// <summary>
        /// Lays out one page. The form-level row supplies the font and colour; when its POS_ID is
        /// empty only styling is applied, otherwise the per-terminal rows place buttons slot by
        /// slot. The container must be a ScrollableControl, and _intpage must be below the page
        /// count.
        /// </summary>
        public void SetButtonLayout(object _container, bool _bApplyFont, bool _bApplyForeColor, object _defaultSampleControl, int _intpage)
        {
            DataRow[] drF = null;
            DataRow[] drP = null;

            // With no form-level row nothing changes, and the font and colour fields keep their
            // earlier values (a null font and the default colour before any successful read).
            if (clsConfig.GetBtnLayoutInfo(m_strFormType, "0").Length == 0)
            {
                return;
            }
            else
            {
                drF = clsConfig.GetBtnLayoutInfo(m_strFormType, "0");
                // The face name is upper-cased and the style is always bold; the size comes from
                // clsUtil.str2float of FONTSIZE.
                font = new Font(drF[0]["FONTKIND"].ToString().ToUpper(), clsUtil.str2float(drF[0]["FONTSIZE"]), FontStyle.Bold);
                // FONTCOLOR is read as six hex digits in red, green, blue order with full opacity;
                // for example "FF8000" gives R 255, G 128, B 0.
                color = Color.FromArgb(255, Convert.ToInt32(drF[0]["FONTCOLOR"].ToString().Substring(0, 2), 16), Convert.ToInt32(drF[0]["FONTCOLOR"].ToString().Substring(2, 2), 16), Convert.ToInt32(drF[0]["FONTCOLOR"].ToString().Substring(4, 2), 16));

                // An empty POS_ID means there is no per-terminal layout: every registered control
                // gets the requested styling and no position is changed.
                if (string.IsNullOrEmpty(drF[0]["POS_ID"].ToString()))
                {
                    if (_bApplyFont)
                    {
                        foreach (Object item in htBtns.Values)
                        {
                            ((Control)item).Font = font;
                        }
                    }
                    if (_bApplyForeColor)
                    {
                        foreach (Object item in htBtns.Values)
                        {
                            ((Control)item).ForeColor = color;
                        }
                    }
                    return;
                }
                else
                {
                    // Without a row for this business type the computed font and colour are
                    // stored, but no control is moved or styled.
                    if (clsConfig.GetBtnLayoutInfo(m_strFormType, m_strBusiType, "0").Length == 0)
                    {
                        return;
                    }
                    else
                    {
                        // Dimension 1 is rows and dimension 2 is columns.
                        for (int row = 0; row < btnLocations.GetLength(1); row++)
                        {
                            for (int column = 0; column < btnLocations.GetLength(2); column++)
                            {
                                // Each cell is looked up by the terminal id from
                                // clsUtil.getposid(), form, business type, column, row and page;
                                // the row's CODE names the registered control for that slot.
                                drP = clsConfig.GetBtnLayoutInfo(clsUtil.getposid(), m_strFormType, m_strBusiType, column, row, _intpage, "0");
                                // The cell at page 1, column 4, row 1 is left untouched: no
                                // placeholder is added and no control is moved, even though its
                                // row was already fetched.
                                if (_intpage == 1 && column == 4 && row == 1)
                                {
                                    continue;
                                }
                                // A cell with no row, or whose CODE is not a registered key, gets
                                // a placeholder copy of the sample control instead.
                                if (drP.Length == 0 || htBtns[drP[0]["CODE"].ToString()] == null)
                                {
                                    if (_defaultSampleControl != null)
                                    {
                                        // A slot still at Point.Empty was never recorded and gets
                                        // nothing; a control really registered at (0, 0) is
                                        // treated the same way.
                                        if (btnLocations[_intpage, row, column] != Point.Empty)
                                        {
                                            // A new copy is made for each empty slot and added at
                                            // child index 0, which puts it in front of its
                                            // siblings; repeated layout calls add further copies.
                                            Control defaultControl = CopyControlObject((Control)_defaultSampleControl);
                                            defaultControl.Location = btnLocations[_intpage, row, column];

                                            ScrollableControl defaultScrollableControl = (ScrollableControl)_container;
                                            defaultScrollableControl.Controls.Add(defaultControl);
                                            defaultScrollableControl.Controls.SetChildIndex(defaultControl, 0);
                                        }
                                    }
                                    continue;
                                }
                                else
                                {
                                    // The button is moved and shown but never hidden here, so
                                    // registered buttons with no configured slot keep their
                                    // current Visible state.
                                    if (btnLocations[_intpage, row, column] != Point.Empty)
                                    {
                                        Control tempControl = (Control)htBtns[drP[0]["CODE"].ToString()];
                                        tempControl.Location = btnLocations[_intpage, row, column];
                                        tempControl.Visible = true;

                                        ScrollableControl tempScrollableControl = (ScrollableControl)_container;
                                        // SetChildIndex needs the button to already be a child of
                                        // this container, otherwise it throws ArgumentException.
                                        tempScrollableControl.Controls.SetChildIndex(tempControl, 0);
                                        if (_bApplyFont)
                                        {
                                            tempControl.Font = font;
                                        }
                                        if (_bApplyForeColor)
                                        {
                                            tempControl.ForeColor = color;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new control that copies selected appearance properties of the sample. GetType
        /// is compared exactly, so only POSButton, CheckBox and PictureBox are copied, and any
        /// other type, including subclasses, returns null. Location, Text and parent are not
        /// copied; SetButtonLayout sets the location itself.
        /// </summary>
        public Control CopyControlObject(Control _control)
        {
            Control cControl = null;
            if (_control.GetType() == typeof(POSButton))
            {
                POSButton defaultButton = (POSButton)_control;
                // The copy takes the sample's Name, so every placeholder button shares that name.
                cControl = new POSButton
                {
                    BackColor = defaultButton.BackColor,
                    BackgroundImage = defaultButton.BackgroundImage,
                    BackgroundImageLayout = defaultButton.BackgroundImageLayout,
                    CImage = defaultButton.CImage,
                    FlatAppearance = { BorderSize = defaultButton.FlatAppearance.BorderSize },
                    FlatStyle = defaultButton.FlatStyle,
                    Font = defaultButton.Font,
                    ForeColor = defaultButton.ForeColor,
                    IMGLOCK = defaultButton.IMGLOCK,
                    Name = defaultButton.Name,
                    Size = defaultButton.Size
                };
            }
            else if (_control.GetType() == typeof(CheckBox))
            {
                CheckBox defaultChkBox = (CheckBox)_control;
                cControl = new CheckBox
                {
                    Appearance = defaultChkBox.Appearance,
                    BackgroundImage = defaultChkBox.BackgroundImage,
                    BackgroundImageLayout = defaultChkBox.BackgroundImageLayout,
                    CausesValidation = defaultChkBox.CausesValidation,
                    FlatAppearance = { BorderSize = defaultChkBox.FlatAppearance.BorderSize },
                    FlatStyle = defaultChkBox.FlatStyle,
                    Font = defaultChkBox.Font,
                    ForeColor = defaultChkBox.ForeColor,
                    Size = defaultChkBox.Size,
                    TextAlign = defaultChkBox.TextAlign,
                    UseVisualStyleBackColor = defaultChkBox.UseVisualStyleBackColor
                };

            }
            else if (_control.GetType() == typeof(PictureBox))
            {
                PictureBox defaultPicBox = (PictureBox)_control;
                cControl = new PictureBox
                {
                    Size = defaultPicBox.Size,
                    BackgroundImage = defaultPicBox.BackgroundImage,
                    BackgroundImageLayout = defaultPicBox.BackgroundImageLayout
                };
            }
            return cControl;
        }

        /// <summary>
        /// Returns the colour from the latest layout pass that found a form-level row.
        /// </summary>
        public Color GetBtnForeColor()
        {
            return this.color;
        }


        /// <summary>
        /// Returns the font from the latest layout pass that found a form-level row, or null before
        /// any such pass.
        /// </summary>
        public Font GetBtnFont()
        {
            return this.font;
        }
        #endregion
    }
}
