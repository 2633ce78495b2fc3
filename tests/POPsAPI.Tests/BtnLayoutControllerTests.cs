/*
 * Tests BtnLayoutController. Each test builds a controller from a grid size (columns, rows and, in
 * one test, pages) and two codes. Through Answer it supplies, in order, the rows the database
 * reads should return, then checks the buttons' enabled state, font, colour and positions, and,
 * through Param, the parameters of a recorded statement. The order of the Answer calls has to
 * match the order of the controller's reads, so a read added to or removed from the controller
 * shifts every later answer.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using POPsAPI.Common;
using Xunit;
using ZENMETOR.UI.Window;

namespace POPsAPI.Tests
{
    public class BtnLayoutControllerTests : DbTest
    {
        /// <summary>
        /// These are the columns of the form-level row. An empty POS_ID leaves the buttons where
        /// they are, while a value makes positions come from the slots saved for that POS.
        /// </summary>
        const string FormRow = "FONTKIND,FONTSIZE,FONTCOLOR,POS_ID";

        [Fact]
        public void AddBtn_refuses_a_duplicate_code_and_a_column_out_of_range()
        {
            // 2 columns and 1 row, so the valid columns are 0 and 1.
            var controller = new BtnLayoutController(2, 1, "F1", "D");
            controller.AddBtn("A", new Button(), 0, 0);

            // Code A is refused even at a free slot, so codes must be unique within a controller.
            Assert.Throws<Exception>(() => controller.AddBtn("A", new Button(), 1, 0));
            // Column 2 equals the column count, one past the last valid index.
            Assert.Throws<Exception>(() => controller.AddBtn("B", new Button(), 2, 0));
        }

        [Fact]
        public void SetButtonEnable_follows_ENABLECHK_and_keeps_the_state_without_a_row()
        {
            var controller = new BtnLayoutController(1, 1, "F1", "D");
            var button = new Button();

            // An ENABLECHK of "1" disables the button, and the first statement's @CODE is the code
            // passed in.
            Answer(Rows("ENABLECHK", "1"));
            controller.SetButtonEnable(button, "A");
            Assert.False(button.Enabled);
            Assert.Equal("A", Param(0, "@CODE"));

            // Nothing is answered for this read, so it finds no row, and the button keeps its last
            // state instead of being reset.
            controller.SetButtonEnable(button, "A");
            Assert.False(button.Enabled);

            Answer(Rows("ENABLECHK", "0"));
            controller.SetButtonEnable(button, "A");
            Assert.True(button.Enabled);
        }

        [Fact]
        public void SetButtonLayout_without_a_form_row_changes_nothing()
        {
            var controller = new BtnLayoutController(1, 1, "F1", "D");
            var button = new Button { Location = new Point(10, 10) };
            controller.AddBtn("A", button, 0, 0);

            // When no form row is found, the font stays null and the fore colour stays
            // Color.Empty, so callers must allow for both.
            controller.SetButtonLayout(new Panel(), true, true, null);

            Assert.Null(controller.GetBtnFont());
            Assert.Equal(Color.Empty, controller.GetBtnForeColor());
        }

        [Fact]
        public void SetButtonLayout_without_POS_ID_applies_font_and_colour_to_all()
        {
            var controller = new BtnLayoutController(2, 1, "F1", "D");
            var a = new Button { Location = new Point(10, 10) };
            var b = new Button { Location = new Point(50, 10) };
            controller.AddBtn("A", a, 0, 0);
            controller.AddBtn("B", b, 1, 0);
            // Two reads get the form row in turn. FONTCOLOR FF8000 is read as hex RGB with full
            // alpha: FF = 255, 80 = 128, 00 = 0.
            Answer(Rows(FormRow, "Arial", "12", "FF8000", ""));
            Answer(Rows(FormRow, "Arial", "12", "FF8000", ""));

            controller.SetButtonLayout(new Panel(), true, true, null);

            Assert.Equal(12, controller.GetBtnFont().Size);
            // The font comes out bold although the row has no bold column.
            Assert.True(controller.GetBtnFont().Bold);
            Assert.Equal(Color.FromArgb(255, 255, 128, 0), controller.GetBtnForeColor());
            // Every button gets the same Font instance, not a copy.
            Assert.All(new[] { a, b }, o => Assert.Same(controller.GetBtnFont(), o.Font));
            Assert.All(new[] { a, b }, o => Assert.Equal(controller.GetBtnForeColor(), o.ForeColor));
            // Without a POS_ID, each button keeps its own location.
            Assert.Equal(new Point(50, 10), b.Location);
        }

        [Fact]
        public void SetButtonLayout_with_POS_ID_moves_configured_codes_and_fills_other_slots()
        {
            var controller = new BtnLayoutController(2, 1, "F1", "D");
            var panel = new Panel();
            var a = new POSButton { Location = new Point(10, 10), Name = "a" };
            var b = new POSButton { Location = new Point(50, 10), Name = "b" };
            panel.Controls.AddRange(new Control[] { a, b });
            controller.AddBtn("A", a, 0, 0);
            controller.AddBtn("B", b, 1, 0);
            var sample = new POSButton { Name = "sample", Size = new Size(33, 22) };
            Answer(Rows(FormRow, "Arial", "12", "FF8000", "P1"));
            Answer(Rows(FormRow, "Arial", "12", "FF8000", "P1"));
            // The fifth read gets no rows, and Param(4, "@LOCX") below shows it is the read for
            // column 1.
            Answer(Rows("CODE", "B"));
            Answer(Rows("CODE", "B"));
            Answer();

            controller.SetButtonLayout(panel, false, true, sample);

            // B, saved for slot (0,0), takes that slot's location, which was A's (10,10), along
            // with the form's colour.
            Assert.Equal(new Point(10, 10), b.Location);
            Assert.Equal(Color.FromArgb(255, 255, 128, 0), b.ForeColor);
            Assert.Equal(1, Param(4, "@LOCX"));
            var copy = panel.Controls.OfType<POSButton>().Single(o => o.Name == "sample");
            // The empty slot is filled with a copy of sample at the slot's location, keeping
            // sample's size and name.
            Assert.Equal(new Point(50, 10), copy.Location);
            Assert.Equal(new Size(33, 22), copy.Size);
            // The copy is inserted at the front of the panel's controls, index 0.
            Assert.Same(copy, panel.Controls[0]);
        }

        [Fact]
        public void SetButtonLayout_places_each_page_at_the_slots_saved_for_that_page()
        {
            // This overload adds a page count: 1 column, 1 row and 2 pages.
            var controller = new BtnLayoutController(1, 1, 2, "F1", "D");
            var a = new POSButton { Location = new Point(10, 10) };
            var panel = new Panel();
            panel.Controls.Add(a);
            controller.AddBtn("A", a, 0, 0, 0);
            controller.AddBtn("B", new POSButton { Location = new Point(70, 10) }, 0, 0, 1);
            // Each page gets the same four answers, except that the fourth is empty on page 0 and
            // code A on page 1.
            for (int page = 0; page < 2; page++)
            {
                Answer(Rows(FormRow, "Arial", "12", "FF8000", "P1"));
                Answer(Rows(FormRow, "Arial", "12", "FF8000", "P1"));
                Answer(Rows("CODE", "A"));
                Answer(page == 0 ? new System.Data.DataTable[0] : new[] { Rows("CODE", "A") });
            }

            controller.SetButtonLayout(panel, false, false, null);

            // A ends at (70,10), where B stood on page 1, so the last page whose saved slot names
            // A decides A's location.
            Assert.Equal(new Point(70, 10), a.Location);
        }

        [Fact]
        public void CopyControlObject_copies_POS_buttons_check_boxes_and_picture_boxes_only()
        {
            var controller = new BtnLayoutController(1, 1, "F1", "D");
            var image = new Bitmap(2, 2);

            // A POS button copy keeps the same Bitmap for CImage, by reference, along with
            // IMGLOCK, size and name.
            var button = (POSButton)controller.CopyControlObject(new POSButton { CImage = image, IMGLOCK = true, Size = new Size(40, 30), Name = "n" });
            Assert.Same(image, button.CImage);
            Assert.True(button.IMGLOCK);
            Assert.Equal(new Size(40, 30), button.Size);
            Assert.Equal("n", button.Name);

            var box = (CheckBox)controller.CopyControlObject(new CheckBox { Appearance = Appearance.Button, Size = new Size(20, 10) });
            Assert.Equal(Appearance.Button, box.Appearance);
            Assert.Equal(new Size(20, 10), box.Size);

            var picture = (PictureBox)controller.CopyControlObject(new PictureBox { BackgroundImage = image });
            Assert.Same(image, picture.BackgroundImage);

            // Any other control type gives null, so callers must check the result.
            Assert.Null(controller.CopyControlObject(new Label()));
        }
    }
}
