/*
 * Implements an in-place editor for a GeometryEdit's text. The constructor copies that text into
 * Text. Mouse and keyboard handlers then move a caret and selection over it, and isChange hands
 * the edited result to the entity. The caret and selection are the SelectionStart and
 * SelectionLength pair, and SetText, DeleteText and KeyDown all edit Text through them. Drag
 * selection keeps its anchor in Module1.SelectionAnchor, which LMouseDown sets and MouseMove
 * reads, so a drag must begin with LMouseDown. Windows messages come in through WndProc, which
 * inserts typed characters and routes Backspace and the arrow keys.
 */
using System;
using System.Windows.Forms;

namespace Snow
{
    public partial class EditTextBox
    {
        /// <summary>
        /// Windows message codes tested by WndProc: key press, translated character, and
        /// IME-composed character.
        /// </summary>
        const int WM_KEYDOWN = 0x0100;
        const int WM_CHAR = 0x0102;
        const int WM_IME_CHAR = 0x0286;

        /// <summary>
        /// Source of the text being edited; its Text, Multi, point and text_a are read here.
        /// </summary>
        GeometryEdit geometry;
        /// <summary>
        /// PT, Box_W and Box_H define the box that Find tests against.
        /// </summary>
        Point3d PT;
        double Box_W, Box_H;
        /// <summary>
        /// SelectionStart is the caret index; a SelectionLength of 0 means there is no selection.
        /// </summary>
        int SelectionLength, SelectionStart;
        /// <summary>
        /// Count of mouse moves that MouseMove ignores after construction.
        /// </summary>
        int MovesToSkip;
        public Entity entity;
        /// <summary>
        /// Working copy of the text; GetText rewrites it in place.
        /// </summary>
        public string Text;
        /// <summary>
        /// Rewrites each %% followed by three digits into the single character with that numeric
        /// code, one match at a time, and stores the result back in Text. For example "%%065" is
        /// read as 65 through SnowTool.Val and becomes "A".
        /// </summary>
        public string GetText()
        {
            string n = null;
            string regEx = "%%(\\d\\d\\d)";
            System.Text.RegularExpressions.Match Ma = null;
            System.Text.RegularExpressions.Regex Re = new System.Text.RegularExpressions.Regex(regEx);
            while (System.Text.RegularExpressions.Regex.IsMatch(Text, regEx))
            {
                Ma = System.Text.RegularExpressions.Regex.Match(Text, regEx);
                n = Ma.Groups[1].Value;
                char id = (char)((uint)SnowTool.Val(n) & 0xFFFF);
                n = new string(id, 1);
                Text = Re.Replace(Text, n, 1);
            }
            return Text;
        }

        /// <summary>
        /// Copies geometry.Text through a native buffer, dropping every '\r' and also every '\n'
        /// unless geometry.Multi is set; afterwards the whole text is selected and the first two
        /// mouse moves are ignored.
        /// </summary>
        unsafe public EditTextBox(Entity en, GeometryEdit gm)
        {
            geometry = gm;
            entity = en;
            entity.Visible = true;
            int w = geometry.Text.Length + 1;
            // W is a byte count: two bytes per source char plus one more char for the terminating
            // zero, because the loop never writes more chars than the source holds.
            uint W = (uint)(w * 2);
            int i;
            int l = 0;
            i = 0;

            char* p = (char*)Module1.NewArray(W);
            char ch;
            while (i < geometry.Text.Length)
            {
                ch = geometry.Text[i];
                if (ch == '\r' || ((ch == '\n') && !geometry.Multi))
                {
                    i++;
                    continue;
                }
                p[l] = ch;
                l++;
                i++;
            }
            // new string(char*) reads up to this zero, so the terminator is needed.
            p[l] = (char)0;
            Text = new string(p);
            Module1.DeleteArray(p);
            SelectionLength = Text.Length;
            SelectionStart = 0;
            MovesToSkip = 2;
        }
        /// <summary>
        /// Maps pt into the text's frame (shifted by geometry.point, then through the translation
        /// and a rotation by -text_a) and reports whether it falls inside the box at PT of size
        /// Box_W by Box_H, edges included.
        /// </summary>
        public bool Find(Point3d pt)
        {
            pt.X = pt.X - geometry.point.X;
            pt.Y = pt.Y - geometry.point.Y;
            Vector3d v1 = new Vector3d(geometry.point.X, geometry.point.Y, 0);
            Matrax3d mat3 = Matrax3d.CreateTranslated(v1);
            Vector3d v2 = new Vector3d(0, 0, 1);
            Matrax3d mat2 = Matrax3d.CreateRotate(v2, -geometry.text_a);

            mat3 = mat3 * mat2;

            pt = mat3 * pt;

            if (pt.X < PT.X || pt.X > PT.X + Box_W) return false;
            if (pt.Y < PT.Y || pt.Y > PT.Y + Box_H) return false;
            return true;
        }

        /// <summary>
        /// Collapses the selection to a caret at the index GetID returns for pt.
        /// </summary>
        public void LMouseDown(Point3d pt)
        {
            SelectionLength = 0;
            SelectionStart = GetID(pt);
            // Module1.SelectionAnchor holds the drag anchor. MouseMove measures the selection from
            // this index.
            Module1.SelectionAnchor = SelectionStart;
        }

        /// <summary>
        /// Ignores the first MovesToSkip moves, then selects from the anchor to the index under pt
        /// in either direction; anchor 5 and index 2 give start 2, length 3.
        /// </summary>
        public void MouseMove(Point3d pt)
        {
            if (MovesToSkip > 0)
            {
                MovesToSkip--;
                return;
            }
            int a = GetID(pt);
            SelectionStart = Module1.SelectionAnchor < a ? Module1.SelectionAnchor : a;
            SelectionLength = Module1.abs(Module1.SelectionAnchor - a);
        }

        /// <summary>
        /// Inserts txt at the caret, replacing any selection first. The caret then moves past all of
        /// txt.
        /// </summary>
        public void SetText(string txt)
        {
            // When the text is empty, txt replaces it and the caret is placed after it.
            if (String.IsNullOrEmpty(Text))
            {
                Text = txt;
                SelectionLength = 0;
                SelectionStart = txt.Length;
                return;
            }
            // A selection is removed first, and DeleteText leaves SelectionStart at its start.
            // With Text "abcd", start 1, length 2 and txt "X", "bc" is removed, then "X" is
            // inserted at 1, giving "aXd" with the caret at 2.
            if (SelectionLength > 0)
            {
                DeleteText();
            }
            int a = SelectionStart;
            SelectionStart += txt.Length;
            Text = Text.Insert(a, txt);
        }
        public void SelectionAll()
        {
            SelectionLength = Text.Length;
            SelectionStart = 0;
        }

        /// <summary>
        /// Normalises %% codes through GetText, then returns false if the text equals the original,
        /// or else whatever entity.ReceiveInput returns for the new text.
        /// </summary>
        public bool isChange()
        {
            GetText();
            if (Text == geometry.Text) return false;

            return entity.ReceiveInput(Text, geometry.Data);
        }

        /// <summary>
        /// Returns true when the message was used. Character messages it uses also get m.Msg set to
        /// 0, while handled key-down messages are left unchanged.
        /// </summary>
        public bool WndProc(ref System.Windows.Forms.Message m)
        {
            int i;
            string t = null;
            string w = null;
            if (m.Msg == WM_IME_CHAR)
            {
                t = Char.ConvertFromUtf32((int)m.WParam).ToString();
                SetText(t);
                m.Msg = 0;
                return true;
            }
            if (m.Msg == WM_CHAR)
            {
                i = (int)m.WParam;
                // Enter inserts a newline only in multi-line mode; in single-line mode it fails
                // the character test below, so false is returned.
                if (i == (int)Keys.Enter && geometry.Multi)
                {
                    SetText("\n");
                    m.Msg = 0;
                    return true;
                }
                if (i == (int)Keys.Back)
                {

                    m.Msg = 0;
                    DeleteText();
                    return true;
                }

                // Only digits, letters, symbols, punctuation and space are inserted; other control
                // characters return false.
                if (Char.IsNumber((char)i) || Char.IsLetter((char)i) || Char.IsSymbol((char)i) || Char.IsPunctuation((char)i) || i == (int)Keys.Space)
                {
                    w = Char.ConvertFromUtf32(i).ToString();
                    SetText(w);
                    m.Msg = 0;
                    return true;
                }
                return false;
            }
            if (m.Msg == WM_KEYDOWN)
            {
                i = (int)m.WParam;
                // Only Left and Right key-downs are handled; other keys fall through to false.
                if (i == (int)Keys.Left || i == (int)Keys.Right)
                {
                    KeyDown(i);
                    return true;
                }

            }
            return false;
        }
        /// <summary>
        /// Returns true when the caret or text moved or changed. Left steps the caret back one,
        /// stopping at 0, and drops the selection.
        /// </summary>
        public bool KeyDown(int key)
        {
            string txt = null;
            if (key == (int)Keys.Left)
            {
                if (SelectionStart > 0) SelectionStart--;
                SelectionLength = 0;
                return true;
            }
            if (key == (int)Keys.Right)
            {
                // Moving right collapses the selection and places the caret one past its end, but
                // not past the end of the text.
                SelectionStart = Math.Min(SelectionStart + SelectionLength + 1, Text.Length);
                SelectionLength = 0;
                return true;
            }
            // Key 1 copies the selection to the clipboard without touching Text and returns false.
            if (key == 1)
            {
                if (SelectionLength > 0)
                {
                    Clipboard.Clear();
                    Clipboard.SetText(Text.Substring(SelectionStart, SelectionLength));
                }
                return false;
            }
            // Key 2 inserts clipboard text at the caret through SetText, replacing any selection;
            // an empty clipboard falls through to false.
            if (key == 2)
            {
                txt = Clipboard.GetText();
                if (!String.IsNullOrEmpty(txt))
                {
                    SetText(txt);
                    return true;
                }
            }
            // Key 3 copies the selection to the clipboard, then deletes it, and returns false.
            if (key == 3)
            {
                if (SelectionLength > 0)
                {
                    Clipboard.Clear();
                    Clipboard.SetText(Text.Substring(SelectionStart, SelectionLength));
                    DeleteText();
                }
            }
            return false;
        }
        /// <summary>
        /// Deletes the selection. With no selection it acts as Backspace, removing the char before
        /// the caret and moving the caret back one. A caret outside 0..Text.Length does nothing.
        /// </summary>
        public void DeleteText()
        {
            if (SelectionStart < 0 || SelectionStart > Text.Length)
            {
                return;
            }
            if (SelectionLength == 0)
            {
                if (SelectionStart > 0)
                {
                    SelectionStart--;
                    Text = Text.Remove(SelectionStart, 1);
                }
                return;
            }
            // A selection running past the end is clamped: Text "abc" with start 2 and length 5
            // removes only "c".
            if (SelectionStart + SelectionLength > Text.Length)
            {
                SelectionLength = Text.Length - SelectionStart;
            }
            Text = Text.Remove(SelectionStart, SelectionLength);
            SelectionLength = 0;
        }
    }
}
