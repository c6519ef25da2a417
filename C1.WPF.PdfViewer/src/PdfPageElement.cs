using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;
using Point = System.Windows.Point;
using System.Windows.Automation.Peers;
namespace C1.WPF.PdfViewer
{
    // Shows a PdfPage graphically.
    internal class PdfPageElement : Canvas
    {
        /// <summary>
        /// Every user receives this same instance: CS and cs reset colours to it, and link
        /// rectangles use it as their fill. Changing its Color would change all of them at once,
        /// which is why the alpha handlers elsewhere always build new brushes instead.
        /// </summary>
        internal static SolidColorBrush _brBlack = new SolidColorBrush(Colors.Black);
        /// <summary>
        /// Character pairs that, when found in a multi-character string shown with a font that has
        /// /BaseFont, make ShowString draw each character in its own TextBlock instead of one block
        /// for the whole string. IndexOf matches case, so "Fi" triggers it but "FI" does not.
        /// </summary>
        private static string[] _ligatures = new string[] { "ff", "fi", "fj", "fl", "fr", "ft", "fy", "tf", "ti", "tj", "tl", "tr", "tt", "ty", "Fi", "Ff", "tu" };
        /// <summary>
        /// Its PdfObject is swapped to a nested XObject while AddInset runs, so every resource
        /// lookup below goes to whatever object is currently being drawn.
        /// </summary>
        internal PdfPage _page;

        /// <summary>
        /// Operand stack: RunLoop pushes every non-operator token here, and each operator handler
        /// pops what it needs, last operand first. Operators that take no action leave their
        /// operands here.
        /// </summary>
        private Stack<object> _stack = new Stack<object>();
        /// <summary>
        /// Pattern names queued by PopColor when the colour space is Pattern; the next filling path
        /// operator pops one and draws that pattern instead of giving the Path a Fill brush.
        /// </summary>
        private Stack<string> _patterns = new Stack<string>();
        /// <summary>
        /// Current text state, changed by the text operators and saved and restored together with
        /// the graphics state on q and Q.
        /// </summary>
        private TextState _tState = new TextState();
        /// <summary>
        /// Clones of the text state pushed by SaveGraphicsState and popped by RestoreGraphicsState,
        /// kept in step with _gsStack.
        /// </summary>
        private Stack<TextState> _tsStack = new Stack<TextState>();
        /// <summary>
        /// Clones of the graphics state pushed by q, by AddWidget and by AddInset, and popped by
        /// the matching restore.
        /// </summary>
        private Stack<GraphicsState> _gsStack = new Stack<GraphicsState>();
        /// <summary>
        /// Block drawn by the most recent show; the next ShowString first adds its width to the
        /// running Offset. Setting a new text matrix clears it, so no advance carries over a line
        /// move.
        /// </summary>
        private TextBlock _textBlock;
        /// <summary>
        /// Current graphics state: the path being built, colours and brushes, stroke settings, the
        /// transform matrix, the clip, and the Canvas that new elements are added to.
        /// </summary>
        private GraphicsState _gState;
        /// <summary>
        /// Maps each indexed TextBlock to the position of its first character in the order text was
        /// shown; exposed through TextBlockIndex. Blocks skipped by the repeat check in ShowString
        /// are not in it.
        /// </summary>
        private Dictionary<TextBlock, int> _textBlockIndex = new Dictionary<TextBlock, int>();
        /// <summary>
        /// Running character count: each indexed block advances it by the length of the string it
        /// shows.
        /// </summary>
        private int _textIndex;
        /// <summary>
        /// Text of the last indexed block, compared with the next block to detect a repeated draw
        /// of the same string.
        /// </summary>
        private string _preText;
        /// <summary>
        /// True between BT and ET; the repeat check only applies inside a text object.
        /// </summary>
        private bool _isStartText;
        /// <summary>
        /// Set by TD and cleared by ET; the repeat check only applies once a TD has moved the text
        /// position in the current text object.
        /// </summary>
        private bool _hasTD;
        /// <summary>
        /// Fonts saved by q and restored by Q; a null fontObject is not pushed.
        /// </summary>
        private Stack<PdfObject> fontObjects = new Stack<PdfObject>();
        /// <summary>
        /// Font object looked up from the name token that precedes the size in a Tf, used by the
        /// repeat check and saved across q and Q.
        /// </summary>
        private PdfObject fontObject;
        /// <summary>
        /// Font object in use at the last show operator, compared by the repeat check.
        /// </summary>
        private PdfObject _prePdfObject;
        /// <summary>
        /// Operand token of the last show operator, compared byte for byte by the repeat check.
        /// </summary>
        private object _preToken;
        // token before preToken
        private object prePreToken;
        /// <summary>
        /// Last token RunLoop read, operand or operator; it and prePreToken are updated after the
        /// operator runs, so a handler can look back at operands it has already popped. For "/F1 12
        /// Tf", when Tf executes preToken is 12 and prePreToken is /F1.
        /// </summary>
        private object preToken;
        /// <summary>
        /// Set by ShowFormListBox and reset before each form field is drawn; while it is true the
        /// choice field's appearance filter vetoes the f and F fill operators.
        /// </summary>
        private bool _isListBox = false;
        /// <summary>
        /// Per-character adjustments for the fast text path: ShowFast builds it, the ligature split
        /// in ShowString reads it by character index, and it is set to null once the array has been
        /// handled.
        /// </summary>
        private Dictionary<int, double> dicCharDx;
        // form XObjects, patterns and appearance streams currently being drawn
        private HashSet<PdfObject> _insetsInProgress = new HashSet<PdfObject>();

        /// <summary>
        /// the annotation render for textAnnotation;
        /// </summary>
        internal Dictionary<Dictionary<string, object>, TextAnnotation> _pageAnnotationDictionary = new Dictionary<Dictionary<string, object>, TextAnnotation>();

        /// <summary>
        /// Sizes the canvas in device units from the page rectangle scaled by the DPI factor;
        /// nothing is drawn until LoadHeader and the content loading run. Example: a 612 × 792
        /// rectangle with a factor of 1.5 gives a 918 × 1188 canvas.
        /// </summary>
        internal PdfPageElement(PdfPage page)
        {
            // New elements go onto this canvas unless an annotation temporarily points
            // _gState.Canvas at a nested canvas.
            _gState = new GraphicsState() { Canvas = this };
            _page = page;
            var rect = page.PageRectangle;
            Width = rect.Width * PlatformIndependent.DPI;
            Height = rect.Height * PlatformIndependent.DPI;
        }

        /// <summary>
        /// Page index of the shown page, or -1 when no page is attached.
        /// </summary>
        public int Index
        {
            get
            {
                if (_page == null)
                {
                    return -1;
                }

                return _page.PageIndex;
            }
        }

        /// <summary>
        /// Installs the clip and render transform that map PDF page space onto the canvas. Content
        /// elements are created in PDF units and depend on this transform to appear scaled and
        /// upright, since the transform sits on the canvas and affects all of its children.
        /// </summary>
        internal void LoadHeader()
        {
            // Both orientations clip to the unrotated page rectangle in PDF units; the clip is in
            // the canvas's own coordinates, so the render transform scales and flips it together
            // with the content.
            switch ((int)_page.Rotate)
            {
                case 0:
                case 180:
                    Clip = new RectangleGeometry() { Rect = new Rect(0, 0, _page.PageRectangle.Width, _page.PageRectangle.Height) };
                    break;
                case 90:
                case 270:
                    Clip = new RectangleGeometry() { Rect = new Rect(0, 0, _page.PageRectangle.Width, _page.PageRectangle.Height) };
                    break;
            }


            // The group applies its children in order: flip and scale, then shift by Height, then
            // an optional rotation and its correcting shift. Example with a DPI factor d: PDF
            // point (0, 0) becomes (0, 0) after scaling and then (0, Height), the bottom-left
            // corner, while (0, page height) becomes (0, −Height) and then lands at y = 0.
            TransformGroup tg = new TransformGroup();
            RenderTransform = tg;

            // Flip for PDF (Y increases upwards) vs. XAML (Y increases downwards), then scale for DPI.
            ScaleTransform st = new ScaleTransform();
            st.ScaleX = PlatformIndependent.DPI;
            st.ScaleY = -PlatformIndependent.DPI;
            tg.Children.Add(st);
            TranslateTransform tt = new TranslateTransform();
            // Height was already multiplied by the DPI factor in the constructor, so this shift
            // moves the flipped page back into the visible area.
            tt.Y = Height;
            tg.Children.Add(tt);

            // The rotation turns about the canvas origin after the flip, which moves the page out
            // of the positive quadrant; the following translation brings it back by Height or
            // Width depending on the angle.
            if (_page.Rotate != 0)
            {
                RotateTransform rt = new RotateTransform();
                rt.Angle = _page.Rotate;
                tg.Children.Add(rt);
                TranslateTransform tt2 = new TranslateTransform();
                switch ((int)_page.Rotate)
                {
                    case 90:
                        tt2.X = Height;
                        break;
                    case 180:
                        tt2.X = Width;
                        tt2.Y = Height;
                        break;
                    case 270:
                        tt2.X = 0;
                        tt2.Y = Width;
                        break;
                }
                tg.Children.Add(tt2);
            }
        }


        /// <summary>
        /// Reader over the page content; it is kept between calls so ContinueLoadingCommands
        /// resumes where a timed-out RunLoop stopped.
        /// </summary>
        private BinaryReader _binReader;
        /// <summary>
        /// True while no content reader exists or its stream is empty; an empty content stream
        /// therefore makes ContinueLoadingCommands fetch content again on each call.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return _binReader == null || _binReader.BaseStream == null || _binReader.BaseStream.Length == 0;
            }
        }
        /// <summary>
        /// Continues interpreting the page content for at most timeOut, with TimeSpan.Zero meaning
        /// no limit. Returns true when the content is exhausted and false when time ran out; a
        /// later call resumes from the same reader position, with the operand stack and both states
        /// untouched in between.
        /// </summary>
        public bool ContinueLoadingCommands(TimeSpan timeOut)
        {
            if (IsEmpty)
            {
                _binReader = _page.GetContent();
            }
            return RunLoop(_binReader, timeOut);

        }

        /// <summary>
        /// Walks the page's /Annots array; entries may be indirect objects or inline dictionaries,
        /// and both reach ProcessAnnotation as dictionaries, while anything else is skipped. Links
        /// and form fields record themselves in the parser's dictionaries and are skipped when seen
        /// again, as are notes already in _pageAnnotationDictionary.
        /// </summary>
        public void LoadAnnotations()
        {
            var annotations = PdfObject.Dereference(_page.PdfObject.GetValue("/Annots")) as List<object>;
            if (annotations != null)
            {
                foreach (var annot in annotations)
                {
                    PdfObject obj = annot as PdfObject;
                    if (obj != null)
                    {
                        ProcessAnnotation(obj.Dictionary);
                    }
                    Dictionary<string, object> tDic = annot as Dictionary<string, object>;
                    if(tDic!=null)
                    {
                        ProcessAnnotation(tDic);
                    }
                }
            }
        }
        /// <summary>
        /// Reads tokens one by one from the parser. Tokens listed in PdfParser.Operators go to
        /// ExecuteCommand, all others are pushed on _stack as operands. The optional callback sees
        /// each operator first and can veto it by returning false, which lets form-field code
        /// capture text operands instead of drawing them. The clock is checked only after a token
        /// is handled, so at least one token is processed even with a tiny timeout.
        /// </summary>
        private bool RunLoop(BinaryReader reader, TimeSpan timeOut, Func<string, bool> onExectuingCommand = null)
        {
            var sw = DateTime.Now;
            do
            {
                var obj = _page.Parser.GetObject(reader);
                // End of stream: the look-back tokens are cleared so the next stream, or the outer
                // stream after a nested one, does not see tokens from this one.
                if (obj == null)
                {
                    preToken = null;
                    prePreToken = null;
                    return true;
                }
                if (obj is string && PdfParser.Operators.ContainsKey(obj.ToString()))
                {
                    if (onExectuingCommand == null)
                    {
                        ExecuteCommand(obj.ToString(), reader);
                    }
                    else
                    {
                        // A vetoed operator is not executed; its operands stay on _stack unless
                        // the callback popped them itself.
                        if (onExectuingCommand(obj as string))
                        {
                            ExecuteCommand(obj.ToString(), reader);
                        }
                    }
                }
                else
                {
                    _stack.Push(obj);
                }
                // Updated after the operator ran, so while ExecuteCommand works preToken still
                // holds the token before the operator.
                prePreToken = preToken;
                preToken = obj;
            }
            while (timeOut == TimeSpan.Zero || (DateTime.Now - sw <= timeOut));
            return false;
        }


        /// <summary>
        /// Forces a complete load — header, all remaining content without a time limit, then
        /// annotations — and returns the text-order index of the TextBlocks. Each read repeats
        /// these three calls, so LoadHeader rebuilds the clip and transform every time.
        /// </summary>
        internal Dictionary<TextBlock, int> TextBlockIndex
        {
            get
            {
                LoadHeader();
                ContinueLoadingCommands(TimeSpan.Zero);
                LoadAnnotations();
                return _textBlockIndex;
            }
        }

        public bool IsFullyLoaded
        {
            get; set;
        }

        /// <summary>
        /// Dispatches by /Subtype: links get a clickable rectangle, while widgets and the listed
        /// markup subtypes are drawn from their appearance streams through AddWidget. Other
        /// subtypes, and annotations without /Subtype, are ignored.
        /// </summary>
        private void ProcessAnnotation(Dictionary<string, object> annot)
        {
            object o = null;
            annot.TryGetValue("/Subtype", out o);
            switch (o as string)
            {
                case "/Link":
                    AddLinks(annot);
                    return;

                case "/Widget":
                    AddWidget(annot);
                    return;
                case "/Square":
                case "/Circle":
                case "/Line":
                case "/Polygon":
                case "/PolyLine":
                case "/Highlight":
                case "/Caret":
                case "/Text":
                case "/FreeText":
                    AddWidget(annot);
                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// Creates an invisible hit rectangle over a link annotation that has /Dest or /A. The
        /// annotation dictionary instance is first marked in the parser-wide _dicLinkControl with a
        /// null placeholder, so a link is handled once even when its Rect or target later turns out
        /// unusable; the placeholder is replaced by the rectangle at the end.
        /// </summary>
        private void AddLinks(Dictionary<string, object> annot)
        {
            //1: has been created.
            if (!_page.Parser._dicLinkControl.ContainsKey(annot))
            {
                _page.Parser._dicLinkControl[annot] = null;
            }
            else
            {
                return;
            }
            object o = null;
            annot.TryGetValue("/Rect", out o);
            List<object> apRect = o as List<object>;
            if (apRect == null || apRect.Count < 4)
            {
                return;
            }
            if (!annot.ContainsKey("/Dest") && !annot.ContainsKey("/A"))
            { return; }

            // /Rect may list its corners in any order, so Min and Abs normalise it. Example [100
            // 700 50 680] gives Left 50, Top 680, Width 50 and Height 20 in PDF units; Top is the
            // lower y value because the canvas flips the Y axis.
            double left = Util.ParseDouble(apRect[0]);
            double bottom = Util.ParseDouble(apRect[1]);
            double right = Util.ParseDouble(apRect[2]);
            double top = Util.ParseDouble(apRect[3]);

            Rectangle r = new Rectangle();
            r.SetValue(Canvas.LeftProperty, Math.Min(left, right));
            r.SetValue(Canvas.TopProperty, Math.Min(bottom, top));
            r.Width = Math.Abs(right - left);
            r.Height = Math.Abs(top - bottom);

            // The black fill gives the rectangle a hit-testable area while opacity 0 keeps it
            // invisible until the mouse enters.
            r.Fill = _brBlack;
            r.Opacity = 0;
            r.Cursor = Cursors.Hand;
            r.Tag = annot;
            r.MouseEnter += r_MouseEnter;
            r.MouseLeave += r_MouseLeave;
            r.MouseLeftButtonDown += r_MouseLeftButtonDown;
            Children.Add(r);
            _page.Parser._dicLinkControl[annot] = r;
        }
        private void r_MouseEnter(object sender, MouseEventArgs e)
        {
            Rectangle rect = sender as Rectangle;
            // A faint 0.1 shade shows the link area while the mouse is over it; MouseLeave sets it
            // back to 0.
            rect.Opacity = 0.1;
        }
        private void r_MouseLeave(object sender, MouseEventArgs e)
        {
            Rectangle rect = sender as Rectangle;
            rect.Opacity = 0;
        }
        private void r_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            Rectangle rect = sender as Rectangle;
            Dictionary<string, object> tag = rect.Tag as Dictionary<string, object>;
            // The annotation dictionary kept in Tag is handed to the parser, together with its
            // pages, to resolve and follow the link target.
            _page.Parser.OnNavigateLink(tag, _page.Parser.Pages);

        }

        /// <summary>
        /// Draws an annotation's normal appearance (/AP /N) at its /Rect. Widgets with a form field
        /// type are registered in the parser's _dicFormFieldControl with a null placeholder, which
        /// the ShowForm methods later replace with the created control; a widget already registered
        /// returns at once. Other annotations return when already in _pageAnnotationDictionary.
        /// </summary>
        private void AddWidget(Dictionary<string, object> annot)
        {
            if (AnnotationHelper.IsWiget(annot))
            {
                string fieldType = AnnotationHelper.GetFieldType(annot);
                if (fieldType != null)
                {
                    //1: has been created.
                    if (!_page.Parser._dicFormFieldControl.ContainsKey(annot))
                    {
                        _page.Parser._dicFormFieldControl[annot] = null;
                    }
                    else
                    {
                        return;
                    }
                }
            }
            //has been created.
            if(_pageAnnotationDictionary.ContainsKey(annot))
            {
                return;
            }

            object o = null;
            annot.TryGetValue("/Rect", out o);
            List<object> apRect = o as List<object>;
            if (apRect == null || apRect.Count < 4)
            {
                return;
            }

            double left = Util.ParseDouble(apRect[0]);
            double bottom = Util.ParseDouble(apRect[1]);
            double right = Util.ParseDouble(apRect[2]);
            double top = Util.ParseDouble(apRect[3]);

            // Annotations without an appearance dictionary are not drawn at all, form fields
            // included.
            annot.TryGetValue("/AP", out o);
            Dictionary<string, object> ap = o as Dictionary<string,object>;
            if (ap == null)
            {
                return;
            }

            // /N is either a stream or a dictionary of named appearance states; for the latter the
            // first value the dictionary enumerates is used, regardless of its state name.
            ap.TryGetValue("/N", out o);

            PdfObject normalObj = o as PdfObject;
            if (normalObj == null)
            {
                Dictionary<string, object> normalDic = o as Dictionary<string, object>;
                if (normalDic != null && normalDic.Count > 0)
                {
                    normalObj = normalDic.Values.ToArray()[0] as PdfObject;
                }
            }

            if (normalObj == null)
            {
                return;
            }

            // The appearance stream's origin moves to the lower-left corner of /Rect, and saving
            // state first keeps this translation out of later content. Example: Rect [50 700 150
            // 720] adds a translation by (50, 700).
            SaveGraphicsState();
            _gState.Matrix = Util.AppendMatrix(new System.Windows.Media.Matrix(1, 0, 0, 1, Math.Min(left, right), Math.Min(bottom, top)), _gState.Matrix);
            AddInset(normalObj,annot);
            RestoreGraphicsState();
        }

        /// <summary>
        /// Applies one content-stream operator using operands already on _stack, popping exactly
        /// what the handler needs. Operators handled with a bare break pop nothing, so their
        /// operands stay on the stack below later ones.
        /// </summary>
        private void ExecuteCommand(string command, BinaryReader br)
        {
            switch (command)
            {
                // Path construction
                case "m":
                    // A move starts a new subpath (a separator is added only when the path already
                    // has points) and then appends the popped point.
                    AddSubPath();
                    AddPoints(1);
                    break;

                case "l":
                    AddPoints(1);
                    break;

                // Operands are popped last-first, so the end point p3 comes off the stack before
                // the two control points.
                case "c":
                    {
                        Point p3 = PopPoint();
                        Point p2 = PopPoint();
                        Point p1 = PopPoint();
                        AddBezier(p1, p2, p3);
                        break;
                    }
                // The current point, the last entry of the path, serves as the first control
                // point.
                case "v":
                    {
                        Point p3 = PopPoint();
                        Point p2 = PopPoint();
                        Point p1 = _gState.Path[_gState.Path.Count - 1];
                        AddBezier(p1, p2, p3);
                        break;
                    }
                // The end point doubles as the second control point.
                case "y":
                    {
                        Point p3 = PopPoint();
                        Point p1 = PopPoint();
                        AddBezier(p1, p3, p3);
                        break;
                    }
                case "h":
                    ClosePath();
                    break;

                case "re":
                    AddRectangle();
                    break;

                // Path rendering
                case "S":
                    // Stroke only; the Path gets no Fill, so the fill rule has no visible effect
                    // here.
                    FillStrokePath(false, true, FillRule.EvenOdd);
                    break;

                case "s":
                    ClosePath();
                    FillStrokePath(false, true, FillRule.EvenOdd);
                    break;

                // f and F are the same operator: fill with the nonzero winding rule.
                case "f":
                case "F":
                    FillStrokePath(true, false, FillRule.Nonzero);
                    break;

                case "f*":
                    FillStrokePath(true, false, FillRule.EvenOdd);
                    break;

                case "B":
                    FillStrokePath(true, true, FillRule.Nonzero);
                    break;

                case "B*":
                    FillStrokePath(true, true, FillRule.EvenOdd);
                    break;

                case "b":
                    ClosePath();
                    FillStrokePath(true, true, FillRule.Nonzero);
                    break;

                case "b*":
                    ClosePath();
                    FillStrokePath(true, true, FillRule.EvenOdd);
                    break;

                // Ends the path without painting; after W or W* this leaves only the clip in
                // effect.
                case "n":
                    _gState.Path.Clear();
                    break;

                // Clipping path
                case "W":
                    // GraphicsState builds the clip from the current path and the given fill rule.
                    _gState.SetClippingPath(FillRule.Nonzero);
                    break;

                case "W*":
                    _gState.SetClippingPath(FillRule.EvenOdd);
                    break;

                // Text-showing
                case "BT":
                    // Starts a text object with identity text and line matrices; _isStartText
                    // enables the repeat check in ShowString.
                    SetTextMatrix(new Matrix());
                    _isStartText = true;
                    break;

                case "ET":
                    // Clears everything the repeat check compares, so text in the next text object
                    // is never treated as a repeat of this one.
                    _textBlock = null;
                    _isStartText = false;
                    _hasTD = false;
                    _preText = null;
                    _prePdfObject = null;
                    _preToken = null;
                    break;

                case "Tc":
                    SetCharSpacing();
                    break;

                case "Tw":
                    SetWordSpacing();
                    break;

                case "Tz":
                    SetHorizontalTextScaling();
                    break;

                case "TL":
                    SetTextLeading();
                    break;

                case "Tf":
                    // prePreToken holds the font name operand (for "/F1 12 Tf" it is /F1); it is
                    // stored in fontObject for the repeat check and for q/Q, while
                    // SetTextFontAndSize separately pops both operands into the text state.
                    if (prePreToken != null)
                    {
                        fontObject = _page.GetFont(prePreToken.ToString());
                    }
                    SetTextFontAndSize();
                    break;

                case "Tr":
                    SetTextRenderingMode();
                    break;

                case "Ts":
                    SetTextRise();
                    break;

                case "Td":
                    MoveTextPosition(false);
                    break;

                case "TD":
                    MoveTextPosition(true);
                    _hasTD = true;
                    break;

                case "Tm":
                    SetTextMatrix();
                    break;

                case "T*":
                    MoveTextPositionToNextLine();
                    break;

                case "Tj":
                    ShowString();
                    // The font and operand of this show are kept so the next show can be compared
                    // with it by the repeat check.
                    _prePdfObject = fontObject; _preToken = preToken;
                    break;

                case "TJ":
                    ShowString();
                    _prePdfObject = fontObject; _preToken = preToken;
                    break;

                // The ' operator moves to the next line and then shows the string operand.
                case "'":
                    MoveTextPositionToNextLine();
                    ShowString();
                    _prePdfObject = fontObject; _preToken = preToken;
                    break;

                // Operands are aw ac string with the string on top: the top value (held in ac) is
                // set aside, the next value goes to Tc and the one below to Tw, then the string is
                // pushed back for ShowString. Example: 1 0.5 (Hi) " sets Tc 0.5 and Tw 1.
                case "\"":
                    var ac = _stack.Pop();
                    _tState.Tc = PopDouble();
                    _tState.Tw = PopDouble();
                    _stack.Push(ac);
                    MoveTextPositionToNextLine();
                    ShowString();
                    _prePdfObject = fontObject; _preToken = preToken;
                    break;

                // Color
                case "CS":
                    // A new colour space resets the stroke brush to the shared opaque black brush,
                    // so a following SC starts from alpha 255.
                    _gState.StrokeColorSpace = PopColorSpace();
                    _gState.Stroke = _brBlack;  // Pantone colors add tint-transform and are expressed with single value
                    break;

                case "cs":
                    _gState.FillColorSpace = PopColorSpace();
                    _gState.Fill = _brBlack;
                    break;

                // The alpha of the current brush, possibly set earlier by /CA in an ExtGState,
                // carries over to the new colour.
                case "SC":
                case "SCN":
                    _gState.Stroke = PopColor(_gState.Stroke.Color.A, _gState.StrokeColorSpace);
                    break;

                case "sc":
                case "scn":
                    _gState.Fill = PopColor(_gState.Fill.Color.A, _gState.FillColorSpace);
                    break;

                // These operators set both the colour space and the colour in one step; PopColor
                // pops the components.
                case "G":
                    _gState.StrokeColorSpace = ColorSpace.Gray;
                    _gState.Stroke = PopColor(_gState.Stroke.Color.A, ColorSpace.Gray);
                    break;

                case "g":
                    _gState.FillColorSpace = ColorSpace.Gray;
                    _gState.Fill = PopColor(_gState.Fill.Color.A, ColorSpace.Gray);
                    break;

                case "RG":
                    _gState.StrokeColorSpace = ColorSpace.RGB;
                    _gState.Stroke = PopColor(_gState.Stroke.Color.A, ColorSpace.RGB);
                    break;

                case "rg":
                    _gState.FillColorSpace = ColorSpace.RGB;
                    _gState.Fill = PopColor(_gState.Fill.Color.A, ColorSpace.RGB);
                    break;

                case "K":
                    _gState.StrokeColorSpace = ColorSpace.CMYK;
                    _gState.Stroke = PopColor(_gState.Stroke.Color.A, ColorSpace.CMYK);
                    break;

                case "k":
                    _gState.FillColorSpace = ColorSpace.CMYK;
                    _gState.Fill = PopColor(_gState.Fill.Color.A, ColorSpace.CMYK);
                    break;

                // Shading
                case "sh":
                    // Shadings are not drawn; the shading name stays on the stack.
                    break;

                // Inline image
                case "BI":
                    // ReadInlineImage is given the same reader RunLoop takes tokens from, so the
                    // image data following the operator is read from that stream.
                    var img = _page.ReadInlineImage(br);
                    if (img != null)
                    {
                        AddImage(img);
                    }

                    break;

                // XObject
                case "Do":
                    InvokeXObject();
                    break;

                // Graphics state
                case "w":
                    // The width is taken as is; FillStrokePath later enforces a minimum visible
                    // stroke thickness.
                    _gState.StrokeThickness = PopDouble();
                    break;

                case "J":
                    SetPenCap(PopInt());
                    break;

                case "j":
                    SetPenJoin(PopInt());
                    break;

                case "M":
                    SetMiterLimit(PopDouble());
                    break;

                case "gs":
                    SetGraphicsState();
                    break;

                // Operands are array then phase, so the phase is on top and popped first; the
                // array's numbers then replace any previous dash pattern. Example: [3 2] 0 d gives
                // StrokeDashArray {3, 2} with offset 0.
                case "d":
                    _gState.StrokeDashOffset = PopDouble();
                    _gState.StrokeDashArray = new DoubleCollection();
                #region use as dash array
                    foreach (var v in (List<object>)_stack.Pop())
                    {
                        _gState.StrokeDashArray.Add(Util.ParseDouble(v));

                    }
                #endregion

                    break;

                // Ignored operators; their operands are not popped.
                case "ri":
                case "i":
                case "d0":
                case "d1":
                    break;

                // Save and restore
                case "q":
                    // Nothing is pushed when fontObject is null, so the matching Q then pops
                    // whatever an outer q saved.
                    if (fontObject != null)
                    {
                        fontObjects.Push(fontObject);
                    }
                    SaveGraphicsState();
                    break;

                case "Q":
                    if (fontObjects.Count > 0)
                    {
                        fontObject = fontObjects.Pop();
                    }
                    RestoreGraphicsState();
                    break;

                // Transformation
                case "cm":
                    // Combines the six popped operands with the current transform.
                    ConcatenateTransform();
                    break;

                // Marked content
                case "MP":
                case "DP":
                case "BMC":
                case "BDC":
                case "EMC":
                    break;

                // Compatibility
                case "BX":
                case "EX":
                    break;

                default:
                    // Unknown operators only write a debug message; their operands stay on the
                    // stack.
                    Debug.WriteLine("PdfPage: Unknown command: " + command);
                    break;
            }
        }

        /// <summary>
        /// Maps line cap codes 0, 1 and 2 to WPF caps; any other value keeps the current cap.
        /// </summary>
        private void SetPenCap(int value)
        {
            var penLineCap = _gState.StrokeLineCap;
            switch (value)
            {
                case 0:
                    penLineCap = PenLineCap.Flat;
                    break;

                case 1:
                    penLineCap = PenLineCap.Round;
                    break;

                case 2:
                    penLineCap = PenLineCap.Triangle;
                    break;
            }
            _gState.StrokeLineCap = penLineCap;
        }

        /// <summary>
        /// Maps line join codes 0, 1 and 2 to Miter, Round and Bevel; any other value keeps the
        /// current join.
        /// </summary>
        private void SetPenJoin(int value)
        {
            var penJoin = _gState.StrokeLineJoin;
            switch (value)
            {
                case 0:
                    penJoin = PenLineJoin.Miter;
                    break;

                case 1:
                    penJoin = PenLineJoin.Round;
                    break;

                case 2:
                    penJoin = PenLineJoin.Bevel;
                    break;
            }
            _gState.StrokeLineJoin = penJoin;
        }

        private void SetMiterLimit(double value)
        {
            _gState.StrokeMiterLimit = value;
        }

        /// <summary>
        /// Handles gs: pops the ExtGState resource name, and does nothing when the stack is empty
        /// or the page has no /ExtGState resources. The entry with that name, stored inline or as
        /// an indirect object, has each of its keys applied through the two-argument overload. The
        /// fill colour is captured beforehand; when the entry sets a blend mode other than /Normal,
        /// the fill brush is rebuilt from that colour, discarding any /ca alpha the entry applied.
        /// </summary>
        private void SetGraphicsState()
        {
            if (_stack.Count > 0)
            {
                // gStateName optional return param
                string gsName = _stack.Pop() as string;
                var extGState = _page.PdfObject.GetResource("/ExtGState");
                if (extGState != null)
                {
                    Color solidColorBrush = _gState.Fill.Color;
                    bool isExitBlendMode = false;
                    foreach (var n in extGState.Keys)
                    {
                        if (n.Equals(gsName))
                        {
                            Dictionary<string, object> dic = extGState[gsName] as Dictionary<string, object>;
                            if (dic == null)
                            {
                                var dic1 = extGState[gsName] as PdfObject;
                                dic = dic1.Dictionary;
                            }
                            if (dic != null)
                            {
                                // walking through all the state of gs,not all is supported
                                foreach (var m in dic)
                                {
                                    SetGraphicsState(m.Key, m.Value);
                                    if (m.Key == "/BM" && m.Value.ToString() != "/Normal")
                                    {
                                        isExitBlendMode = true;
                                    }
                                }
                            }
                        }
                        else {
                            SetGraphicsState(n, extGState[n]);
                        }
                    }
                    // adjust transparency,only support Normal 
                    if (isExitBlendMode)
                    {
                        _gState.Fill = new SolidColorBrush(solidColorBrush);
                    }
                }
            }
        }

        //16.3.4
        private void SetGraphicsState(string key, object value)
        {
            // Values are parsed as invariant-culture doubles; a key whose value is not numeric
            // passes through the handled cases with no effect. Only CA, ca, LW, LC, LJ and ML
            // change state; every other key is accepted and ignored.
            double dd;
            bool isDoubleValue = double.TryParse(value.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dd);
            switch (key)
            {
                // (Optional) A flag specifying whether to apply overprint (see 8.6.7, "Overprint Control"). 
                case "/OP":
                    break;
                // Used to switch overprint mode for operations involving  process color space. 
                case "/OPM":
                    break;
                // (Optional; PDF 1.3) The current blend mode to be used in the transparent imaging model 
                case "/BM":
                    break;
                // (Optional; PDF 1.5) The current soft mask, specifying the  mask shape or mask opacity values to be used in the transparent 
                case "/SMask":
                    break;
                //  (Optional) A flag specifying whether to apply automatic stroke adjustment
                case "/SA":
                    break;
                // (Optional; PDF 1.4) The current stroking alpha constant
                case "/CA":
                    // Alpha is the constant times 255, truncated: 0.5 gives 127. A new brush keeps
                    // the colour channels and replaces the old one, so shared brushes such as
                    // _brBlack are never altered.
                    if (isDoubleValue)
                    {
                        var clr = _gState.Stroke.Color;
                        byte alpha = (byte)(dd * 255);
                        _gState.Stroke = new SolidColorBrush(Color.FromArgb(alpha, clr.R, clr.G, clr.B));
                    }
                    break;
                // (Optional; PDF 1.4) Same as CA, but for nonstroking operations.
                case "/ca":
                    // Same conversion as CA but for the fill brush, and skipped while no fill
                    // brush exists.
                    if (isDoubleValue && _gState.Fill != null)
                    {
                        var clr = _gState.Fill.Color;
                        byte alpha = (byte)(dd * 255);
                        _gState.Fill = new SolidColorBrush(Color.FromArgb(alpha, clr.R, clr.G, clr.B));
                    }
                    break;
                // (Optional; PDF 1.4) The alpha source flag ("alpha is shape"). 
                case "/AIS":
                    break;
                // (Optional; PDF 1.4) The text knockout flag
                case "/TK":
                    break;
                // (Optional; PDF 1.3) The current stroke line width 
                case "/LW":
                    if (isDoubleValue)
                    {
                        _gState.StrokeThickness = dd;
                    }
                    break;
                // (Optional; PDF 1.3) The current line cap style, The value shall be a nonnegative integer
                case "/LC":
                    // The value is truncated to an integer code for SetPenCap, so 1.7 becomes 1.
                    if (isDoubleValue)
                    {
                        SetPenCap((int)dd);
                    }
                    break;
                //  (Optional; PDF 1.3) The current line join style, 
                case "/LJ":
                    if (isDoubleValue)
                    {
                        SetPenJoin((int)dd);
                    }
                    break;
                //  (Optional; PDF 1.3) The current miter limit 
                case "/ML":
                    if (isDoubleValue)
                    {
                        SetMiterLimit(dd);
                    }
                    break;
                // (Optional; PDF 1.3) The current line dash pattern
                case "/D":
                    break;
                //  (Optional; PDF 1.3) The name of the rendering intent. 
                case "/RI":
                    break;
                //  (Optional; PDF 1.3) The transfer function
                case "/TR2":
                    break;
                //  (Optional; PDF 1.2) The current font, which shall be an array of two elements. 
                case "/Font":
                    break;
                // (PDF 1.2) The black-generation function
                case "/BG":
                    break;
                case "/BG2":
                    break;
                // (Optional; PDF 1.3) The current halftone, may be a dictionary, The halftone dictionary is not satisfy the grammar
                case "/HT":
                    break;
                //  (Optional; PDF 1.3) The flatness tolerance 
                case "/FL":
                    break;
                // (Optional; PDF 1.3) The current smoothness tolerance (see Section 6.6.2, "Smoothness Tolerance.") 
                case "/SM":
                    break;


                default:
                    break;
            }
        }

        /// <summary>
        /// Both states are cloned so later changes do not touch the saved copies; because the text
        /// state is saved here too, Q also undoes text settings made after the matching q.
        /// </summary>
        private void SaveGraphicsState()
        {
            _gsStack.Push(_gState.Clone());
            _tsStack.Push(_tState.Clone());
        }

        /// <summary>
        /// An unmatched Q finds empty stacks and leaves the current states as they are.
        /// </summary>
        private void RestoreGraphicsState()
        {
            if (_gsStack.Count > 0)
            {
                _gState = _gsStack.Pop();
            }
            if (_tsStack.Count > 0)
            {
                _tState = _tsStack.Pop();
            }
        }

        /// <summary>
        /// Pops six operands into a matrix, with page offsets added to the translation part, and
        /// combines it with the current matrix through Util.AppendMatrix, the new matrix first.
        /// </summary>
        private void ConcatenateTransform()
        {
            var matrix = PopMatrix();
            matrix = Util.AppendMatrix(matrix, _gState.Matrix);

            _gState.Matrix = matrix;
        }

        /// <summary>
        /// Closes the last subpath by appending its first point when the path does not already end
        /// there, then adds a separator so any following points start a new subpath. An empty path
        /// is left untouched.
        /// </summary>
        private void ClosePath()
        {
            var points = _gState.Path;
            if (points.Count > 0)
            {
                var firstPoint = GetFirstPoint();
                if (firstPoint != points[points.Count - 1])
                {
                    AddPoints(firstPoint);
                }

                AddSubPath();
            }
        }

        /// <summary>
        /// Finds the start of the last subpath: the point after the last NaN separator, or the
        /// first point when there is none. Example [A, B, NaN, C, D] yields C. The loop stops
        /// before the final entry, so a trailing separator is never taken as a start marker and i +
        /// 1 stays in range.
        /// </summary>
        private Point GetFirstPoint()
        {
            var points = _gState.Path;
            var point = points[0];
            for (var i = 1; i < points.Count - 1; i++)
            {
                if (double.IsNaN(points[i].X))
                {
                    point = points[i + 1];
                }
            }
            return point;
        }

        /// <summary>
        /// A point with NaN coordinates marks a subpath break in _gState.Path, and GetFirstPoint
        /// searches for these markers. None is added to an empty path, so a path never begins with
        /// a marker.
        /// </summary>
        private void AddSubPath()
        {
            if (_gState.Path.Count > 0)
            {
                _gState.Path.Add(new Point(double.NaN, double.NaN));
            }
        }

        private void AddPoints(params Point[] points)
        {
            foreach (Point p in points)
            {
                _gState.Path.Add(p);
            }
        }

        /// <summary>
        /// Pops cnt points and inserts each at the same index, so later pops land in front of
        /// earlier ones and the points keep their stream order. Example with operands for P1 then
        /// P2: P2 is popped and inserted at pos, then P1 is inserted before it.
        /// </summary>
        private void AddPoints(int cnt)
        {
            var pos = _gState.Path.Count;
            for (var i = 0; i < cnt; i++)
            {
                var p = PopPoint();
                _gState.Path.Insert(pos, p);
            }
        }

        /// <summary>
        /// Flattens a cubic Bezier from the current point into 10 straight segments using the
        /// Bernstein form. Example: t = 0.5 gives (p0 + 3·p1 + 3·p2 + p3) / 8. With an empty path
        /// nothing is added, though the caller has already popped the operands.
        /// </summary>
        private void AddBezier(Point p1, Point p2, Point p3)
        {
            if (_gState.Path.Count > 0)
            {
                const int n = 10;

                Point p0 = _gState.Path[_gState.Path.Count - 1];
                for (var i = 1; i <= n; i++)
                {
                    var t = i / (double)n;
                    var s = 1 - t;
                    var x = s * s * s * p0.X + 3 * t * s * s * p1.X + 3 * t * t * s * p2.X + t * t * t * p3.X;
                    var y = s * s * s * p0.Y + 3 * t * s * s * p1.Y + 3 * t * t * s * p2.Y + t * t * t * p3.Y;
                    _gState.Path.Add(new Point(x, y));
                }
            }
        }

        /// <summary>
        /// Operands x y width height are popped last-first. The rectangle forms its own subpath of
        /// four corners closed back to its start. Example: 10 20 30 40 re adds (10,20), (40,20),
        /// (40,60), (10,60), then (10,20) and a separator.
        /// </summary>
        private void AddRectangle()
        {
            var height = PopDouble();
            var width = PopDouble();
            var y = PopDouble();
            var x = PopDouble();

            AddSubPath();
            _gState.Path.Add(new Point(x, y));
            _gState.Path.Add(new Point(x + width, y));
            _gState.Path.Add(new Point(x + width, y + height));
            _gState.Path.Add(new Point(x, y + height));
            ClosePath();
        }

        /// <summary>
        /// Turns the accumulated points into one XAML Path with the given fill rule, clears the
        /// point list, and adds the Path to the current canvas. A pending pattern takes the place
        /// of the fill: the pattern is drawn as separate content and this Path gets no Fill. An
        /// empty path paints nothing and leaves any queued pattern in place.
        /// </summary>
        private void FillStrokePath(bool fill, bool stroke, FillRule rule)
        {
            if (_gState.Path.Count == 0)
            {
                return;
            }
            var path = _gState.BuildXamlPath(rule);
            _gState.Path.Clear();

            _gState.ApplyTransforms(path);

            if (fill)
            {
                if (_patterns.Count > 0)
                {
                    FillPattern(_patterns.Pop());
                }
                else
                {
                    path.Fill = _gState.Fill;
                }
            }

            if (stroke)
            {
                path.Stroke = _gState.Stroke;
                // The dash values are copied into the Path's own collection, so later changes to
                // the state's array do not affect shapes already drawn.
                foreach (double v in _gState.StrokeDashArray)
                {
                    path.StrokeDashArray.Add(v);

                }
                path.StrokeDashOffset = _gState.StrokeDashOffset;
                // Avoid dashed lines showing no dashes because they are too thin, 1/ScaleTransform
                Matrix m = ((MatrixTransform)path.RenderTransform).Matrix;
                // The length of the transform's first row is its horizontal scale; requiring a
                // thickness of at least 1 / scale keeps strokes at least one unit wide after the
                // transform. Example: scale 0.25 with line width 0 gives thickness 4, which the
                // transform shrinks to 1.
                var matScaleX = Math.Sqrt(m.M11 * m.M11 + m.M12 * m.M12);
                path.StrokeThickness = Math.Max(1 / matScaleX, _gState.StrokeThickness);
                path.StrokeStartLineCap = path.StrokeEndLineCap = _gState.StrokeLineCap;
                path.StrokeLineJoin = _gState.StrokeLineJoin;
                path.StrokeMiterLimit = _gState.StrokeMiterLimit;

            }

            _gState.Canvas.Children.Add(path);
        }

        private void SetCharSpacing()
        {
            _tState.Tc = PopDouble();
        }

        private void SetWordSpacing()
        {
            _tState.Tw = PopDouble();
        }

        private void SetHorizontalTextScaling()
        {
            _tState.Th = PopDouble();
        }

        private void SetTextLeading()
        {
            _tState.Tl = PopDouble();
        }

        /// <summary>
        /// Tf operands are name then size, so the size comes off first. Building the font widths
        /// here makes them ready for SetTextblockWidth and AddtoCharIndex.
        /// </summary>
        private void SetTextFontAndSize()
        {
            _tState.Tfs = PopDouble();

            var font = _stack.Pop().ToString();
            _tState.FontObject = _page.GetFont(font);

            // check width
            _tState.CreateFontWidths(_tState.FontObject);
        }

        private void SetTextRenderingMode()
        {
            // The render mode is popped as a double and truncated to an integer.
            _tState.Tr = (int)PopDouble();
        }

        private void SetTextRise()
        {
            _tState.Trise = PopDouble();
        }

        /// <summary>
        /// Pops ty then tx and starts a new line at the line matrix translated by (tx, ty); both
        /// text matrices are replaced and the running Offset restarts at 0. With setLeading, as for
        /// TD, the leading becomes -ty, so 0 -14 TD sets it to 14.
        /// </summary>
        private void MoveTextPosition(bool setLeading)
        {
            var y = PopDouble();
            var x = PopDouble();
            if (setLeading)
            {
                _tState.Tl = -y;
            }

            Matrix matr = new Matrix();
            matr.OffsetX = x;
            matr.OffsetY = y;
            matr = Util.AppendMatrix(matr, _tState.Tlm);

            SetTextMatrix(matr);
        }

        /// <summary>
        /// Pushes 0 and the negated leading as if they were Td operands; with leading 14 this moves
        /// the line by (0, -14).
        /// </summary>
        private void MoveTextPositionToNextLine()
        {
            _stack.Push(0);
            _stack.Push(-_tState.Tl);
            MoveTextPosition(false);
        }

        private void SetTextMatrix()
        {
            SetTextMatrix(PopMatrix());
        }

        private void SetTextMatrix(Matrix m)
        {
            // Both the text and the line matrix take m; dropping _textBlock keeps the next show
            // from adding the previous block's width to the freshly reset Offset.
            _tState.Tlm = _tState.Tm = m;
            _textBlock = null;
            _tState.Offset = 0;
        }

        /// <summary>
        /// Tries to show a TJ array as one string. Strings are concatenated, and numeric
        /// adjustments are negated and summed into dxTotal. If any adjustment's magnitude exceeds
        /// 0.1 / max(0.001, |word spacing|) it returns false, and ShowExactly draws the pieces one
        /// by one instead. Example: word spacing 0 gives a threshold of 100, so [(A) -120 (B)]
        /// falls back while [(A) -50 (B)] is drawn as "AB" with dxTotal 50.
        /// </summary>
        private bool ShowFast(List<object> list)
        {
            double kerningThreshold = 0.1 / Math.Max(0.001, Math.Abs(_tState.Tw));

            double dx;
            double dxTotal = 0;
            double maxDx = 0;
            // The builder starts with "(" and is closed with ")" so the whole text passes through
            // PdfParser.UnquoteString once at the end.
            StringBuilder sb = new StringBuilder("(");
            dicCharDx = new Dictionary<int, double>();
            foreach (object o in list)
            {
                var bytes = o as byte[];
                if (bytes != null)
                {
                    var text = _tState.GetString(bytes);
                    AddtoCharIndex(bytes, text);
                    sb.Append(text);
                }
                else if (o is string)
                {
                    var str = o as string;
                    if (str.StartsWith("("))
                    {
                        sb.Append(PdfParser.UnquoteString(str));
                    }
                    else if (double.TryParse(str, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dx))
                    {
                        dxTotal -= dx;
                        if (Math.Abs(dx) > maxDx)
                        {
                            maxDx = Math.Abs(dx);
                        }
                        // The adjustment is keyed by sb.Length - 1 at that moment, the builder
                        // position of the last character appended before the number.
                        dicCharDx[sb.Length - 1] = -dx;
                    }
                }
            }
            if (maxDx > kerningThreshold)
            {
                dicCharDx = null;
                return false;
            }
            sb.Append(")");

            // dxTotal is still in thousandths here; SetTextblockWidth divides it by 1000 when it
            // scales the block.
            ShowString(PdfParser.UnquoteString(sb.ToString()), dxTotal);
            dicCharDx = null;

            return true;
        }

        /// <summary>
        /// Draws each string element of a TJ array as its own TextBlock. Numbers shift the running
        /// Offset by −value / 1000, so −250 moves the next piece 0.25 text units forward. Spaces
        /// become U+00A0 before drawing; ShowString counts both characters as spaces.
        /// </summary>
        private void ShowExactly(List<object> list)
        {
            foreach (object o in list)
            {
                var bytes = o as byte[];
                if (bytes != null)
                {
                    var text = _tState.GetString(bytes);
                    AddtoCharIndex(bytes, text);
                    text = text.Replace(' ', '\u00A0');
                    ShowString(text);
                }
                else if (o is string)
                {
                    var str = o as string;
                    if (str.StartsWith("("))
                    {
                        var unquoted = PdfParser.UnquoteString(str);
                        AddtoCharIndex(bytes, unquoted);
                        ShowString(unquoted.Replace(' ', '\u00A0'));
                    }
                    else
                    {
                        var off = 0.0;
                        if (double.TryParse(str, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out off))
                        {
                            // Offset is in text space units, while TJ numbers are in thousandths
                            // of them.
                            _tState.Offset -= off / 1000.0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// according to encoding
        /// </summary>
        /// <param name="textArray"></param>
        /// <param name="str"></param>
        private void AddtoCharIndex(byte[] textArray, string str)
        {
            // Records, per font, the character code each decoded character came from. The code
            // width is inferred from lengths: twice as many bytes as characters means two-byte
            // codes, equal lengths mean one byte each, and any other ratio records nothing. Only
            // the first code seen for a character is kept.
            if (_tState.FontObject != null && textArray != null)
            {
                int bytesPerChar = 0;
                if (str.Length * 2 == textArray.Length)
                {
                    bytesPerChar = 2;
                }
                else if (str.Length == textArray.Length)
                {
                    bytesPerChar = 1;
                }
                else
                {
                    return;
                }

                FontWidths fontWidths;
                _tState.FontWidths.TryGetValue(_tState.FontObject, out fontWidths);
                if (fontWidths == null)
                {
                    fontWidths = _tState.CreateFontWidths(_tState.FontObject);
                }
                if (fontWidths != null)
                {
                    for (int i = 0; i < str.Length; i++)
                    {
                        char c = str[i];
                        if (!fontWidths.DicCharIndex.ContainsKey(c))
                        {
                            CharIndex charIndex = new CharIndex();
                            charIndex.CharCode = c;
                            if (bytesPerChar == 2)
                            {
                                // Two-byte codes are big-endian: bytes 0x01 0x02 give CharID 258.
                                charIndex.CharID = (textArray[i * bytesPerChar] << 8) + textArray[i * bytesPerChar + 1];
                            }
                            else if (bytesPerChar == 1)
                            {
                                charIndex.CharID = textArray[i];
                            }
                            fontWidths.DicCharIndex.Add(c, charIndex);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Pops the operand of Tj, TJ, ' or ". Byte strings are decoded with the current font and
        /// drawn with spaces turned into U+00A0; arrays go to ShowFast when the parser's FastMode
        /// is on and to ShowExactly when fast mode is off or ShowFast declines. Bare ")" or "]"
        /// tokens are ignored, and other operand types draw nothing.
        /// </summary>
        private void ShowString()
        {
            var obj = _stack.Pop();

            // not supported dor now
            if (obj is string)
            {
                if (obj.ToString().Equals(")") || (obj.ToString().Equals("]")))
                {
                    return;
                }
            }

            var bytes = obj as byte[];
            if (bytes != null)
            {
                var str = _tState.GetString(bytes);
                AddtoCharIndex(bytes, str);
                var str2 =str.Replace(' ', '\u00A0');
                ShowString(str2);
            }
            else
            {
                var list = obj as List<object>;
                if (list != null)
                {
                    if (!_page.Parser.FastMode || !ShowFast(list))
                    {
                        ShowExactly(list);
                    }
                }
            }
        }

        /// <summary>
        /// Stretches a TextBlock horizontally so its drawn width matches the font's own glyph
        /// widths. The widths of runs in the block's main font size are summed and divided by 1000;
        /// the tiny spacer runs added for character spacing have a different size and are left out.
        /// If any character's width is unknown (negative), nothing changes. Example: two glyphs of
        /// width 500 give dx 1; if WPF measures 1.25 units, M11 is scaled by 0.8. Tag receives dx
        /// so the next ShowString advances Offset by it.
        /// </summary>
        private void SetTextblockWidth(TextBlock textblock, double dxTotal = double.NaN, double dxChar = double.NaN)
        {
            double width = 0;
            FontWidths fontWidths = null;
            bool allWidthsKnown = true;
            if (_tState.FontWidths.TryGetValue(_tState.FontObject, out fontWidths))
            {
                foreach (Inline inline in textblock.Inlines.ToArray())
                {
                    Run run = inline as Run;
                    // Runs whose font size differs from the block's are the character-spacing
                    // spacers and add no glyph width.
                    if (run.FontSize == textblock.FontSize)
                    {
                        for (int i = 0; i < run.Text.Length; i++)
                        {
                            char c = run.Text[i];
                            double charWidth = fontWidths.GetWidthbyChar(c);
                            if (charWidth >= 0)
                            {
                                width += charWidth;
                            }
                            else
                            {
                                allWidthsKnown = false;
                                break;
                            }
                        }
                    }
                }
                if (allWidthsKnown)
                {
                    double dx = width / 1000;
                    dxTotal /= 1000;
                    textblock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    double actualWidth = textblock.DesiredSize.Width / TextState.FontFactor;
                    // A zero measured width would make the scale a division by zero, so dx is used
                    // instead and the factor becomes 1 whenever dx itself is non-zero.
                    actualWidth = actualWidth == 0 ? dx : actualWidth;
                    var m = ((MatrixTransform)textblock.RenderTransform).Matrix;
                    // Without a TJ total, the block is scaled to dx alone, and a single-character
                    // fast-mode adjustment is added only to the advance stored in Tag. With a
                    // total, the adjustments widen the block itself: dx 1 and dxTotal 50 (0.05
                    // after division) scale it to a width of 1.05.
                    if (double.IsNaN(dxTotal))
                    {
                        m.M11 *= dx / actualWidth;
                        if (!double.IsNaN(dxChar))
                        {
                            dx += dxChar / 1000;
                        }
                    }
                    else
                    {
                        m.M11 *= (dx + dxTotal) / actualWidth;
                    }
                    ((MatrixTransform)textblock.RenderTransform).Matrix = m;
                    textblock.Tag = dx;
                }
            }
        }



        //opt: character spacing,It is added to the horizontal or vertical component of the glyph's displacement, depending on the writing mode
        //opt: word spacing,  It shall be added to the horizontal or vertical component of the glyph's displacement, depending on the writing mode
        //figure in 9.3.3 show the order of operators
        private void ShowString(string text, double dxTotal = double.NaN, double fastModeSingleCharDx = double.NaN)
        {
            // Draws one string as a TextBlock at the current text position. First the previous
            // block's advance is added to Offset: the width stored in its Tag when
            // SetTextblockWidth set one, otherwise its measured width, or its height for vertical
            // encodings. Strings containing a ligature pair are split into single characters,
            // vertical text is stacked one character per line, and positive character spacing is
            // imitated with runs of tiny spaces. The block is then coloured, transformed, added to
            // the canvas, indexed and sized.
            if (_textBlock != null)
            {
                // vertical text: the width value shoud be the height of width text

                if (_tState.IsVerticalEncoding())
                {
                    _textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    // For vertical text the advance is the block's measured height, converted back
                    // to text units by FontFactor.
                    _tState.Offset +=_textBlock.DesiredSize.Height / TextState.FontFactor;
                }
                else
                {
                    double width = -1;
                    // A stored width is used once and then cleared, so it cannot be added twice.
                    if (_textBlock.Tag != null && double.TryParse(_textBlock.Tag.ToString(), out width) && width > -1)
                    {
                        _tState.Offset += width;
                        _textBlock.Tag = null;
                    }
                    // No usable Tag: the block is measured instead and its width, divided by
                    // FontFactor, becomes the advance.
                    if (width == -1)
                    {
                        _textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                        _tState.Offset += _textBlock.DesiredSize.Width / TextState.FontFactor;
                    }
                }
                _textBlock = null;
            }
            // Leading spaces add word spacing once per space while staying in the text. Example: "
            // ab" grows Offset by 2 × word spacing before the block is created.
            var offset = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if ((text[i] != ' ') && (text[i] != '\u00A0'))
                {
                    break;
                }
                offset++;
            }
            if (offset > 0)
            {
                _tState.Offset += _tState.Tw * offset;
            }
            _textBlock = _tState.GetTextBlock();
            // Each character is drawn by a recursive call, which passes its fast-mode adjustment
            // from dicCharDx by index. A single character cannot contain a two-character pair, so
            // the recursion stops after one level.
            if ((text.Length > 1) && (_tState.FontObject != null) && (_tState.FontObject.GetString("/BaseFont") != null))
            {
                foreach (var lig in _ligatures)
                {
                    if (text.IndexOf(lig) > -1)
                    {
                        for (int i = 0; i < text.Length; i++)
                        {
                            if (dicCharDx != null && dicCharDx.ContainsKey(i))
                            {
                                ShowString(text[i].ToString(), double.NaN, dicCharDx[i]);
                            }
                            else
                            {
                                ShowString(text[i].ToString());
                            }
                        }
                        return;
                    }
                }
            }

            if (_tState.IsVerticalEncoding())
            {
                var sb = new StringBuilder();
                foreach (var c in text)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append('\n');
                    }
                    sb.Append(c);
                }
                // One character per line with a block line height of 1 stacks the glyphs
                // vertically.
                _textBlock.Text = sb.ToString();

                _textBlock.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                _textBlock.LineHeight = 1;
            }
            else
            {
                // Measuring a single space shows whether the font gives spaces any width; when it
                // does not and the text contains U+00A0, SplitShowString draws those spaces as
                // separate blocks so each one still moves the position.
                _textBlock.Text = " ";
                _textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                var size1 = _textBlock.DesiredSize;
                if (size1.Width == 0 && text.Length > 1 && text.IndexOf('\u00A0') > -1)
                {
                    SplitShowString(text, '\u00A0', dxTotal, fastModeSingleCharDx);
                    return;
                }
                else if (_tState.Tc > 0.01)
                {
                    //P208 ,figure32 ,Character spacing 
                    double actualwidth = _textBlock.DesiredSize.Width / TextState.FontFactor;
                    _textBlock.Inlines.Clear();

                    // actualwidth is the width of the single space measured above. Each character
                    // is followed by num spaces at size per. Example: character spacing 0.5 and a
                    // space width of 0.25 give percentile 200 and num 201. A zero-width space
                    // makes percentile infinite and num 1.
                    double percentile = 100 * _tState.Tc / actualwidth;
                    int num = 1 + (double.IsInfinity(percentile) ? 0 : (int)percentile);

                    string nullstr = new String(' ', num);

                    var per = _textBlock.FontSize / 100 / _tState.Tfs;
                    foreach (char c in text)
                    {
                        _textBlock.Inlines.Add(new Run { Text = c.ToString().Replace('\u00A0'.ToString(), " ") });
                        _textBlock.Inlines.Add(new Run { Text = nullstr, FontSize = per });
                    }
                }
                else
                {
                    // Without character spacing the text is shown as one run, with U+00A0 turned
                    // back into ordinary spaces.
                    _textBlock.Text = text.Replace('\u00A0'.ToString(), " ");
                }
            }

            // Render mode 3 leaves the block without a foreground, so it is invisible yet still
            // placed and indexed; mode 9 with differing stroke and fill colours uses the stroke
            // brush; otherwise the fill brush is used when there is one.
            if (_tState.Tr == 3)
            {
                _textBlock.Foreground = null;
            }
            else if (_tState.Tr == 9 && _gState.Stroke != null && _gState.Fill != null && _gState.Stroke.Color != _gState.Fill.Color)
            {
                _textBlock.Foreground = _gState.Stroke;
            }
            else if (_gState.Fill != null)
            {
                _textBlock.Foreground = _gState.Fill;
            }
            _gState.ApplyTransforms(_textBlock);
            _page.Parser.OnTextBlockAdded(_textBlock);
            _gState.Canvas.Children.Add(_textBlock);
            var mt = ((MatrixTransform)_textBlock.RenderTransform).Matrix;
            // Repeat check: inside a text object, after a TD, with the same text, font object and
            // byte-identical operand as the last show, the block stays drawn but is neither
            // indexed nor width-corrected, so the next show falls back to measuring it.
            if (_isStartText && _preText != null && _preText == _textBlock.Text && _hasTD && _prePdfObject == fontObject)
            {
                if (_preToken != null && _preToken is byte[] && preToken is byte[] && _page.IsEqualBytes(_preToken as byte[], preToken as byte[]))
                { return; }
            }
            // Indices count characters in show order: "Hello" then "World" get positions 0 and 5.
            _textBlockIndex[_textBlock] = _textIndex;
            _textIndex += text.Length;
            if (text.Length > 1)
            {
                // A multi-character string ending in a space also advances by one word spacing.
                if (text.EndsWith(" ") || text.EndsWith("\u00A0"))
                    _tState.Offset += _tState.Tw;// space: the CLRF of widthlen
            }
            _preText = _textBlock.Text;
            SetTextblockWidth(_textBlock, dxTotal, fastModeSingleCharDx);
        }

        private void SplitShowString(string str, char c, double dxTotal = double.NaN, double fastModeSingleCharDx = double.NaN)
        {
            int n = -1;
            int fromIndex = 0;
            while (true)
            {
                // 1.to split and calculate every part of str
                n = str.IndexOf(c, fromIndex);
                String splitStr = null;
                if (n == -1)
                {
                    splitStr = str.Substring(fromIndex, str.Length - fromIndex);
                    ShowString(splitStr, dxTotal, fastModeSingleCharDx);

                    return;
                }
                splitStr = str.Substring(fromIndex, n - fromIndex);
                ShowString(splitStr, dxTotal, fastModeSingleCharDx);

                fromIndex = n + 1;
                ShowString(c.ToString(), dxTotal, fastModeSingleCharDx);
            }
        }
        /// <summary>
        /// Pops a colour space name and reduces it to one of the supported kinds. Device names map
        /// directly; other names are looked up in the /ColorSpace resources, where the entry is
        /// either a name or an array whose first element names the family. Anything not resolved is
        /// Unsupported, for which PopColor pops no components.
        /// </summary>
        private ColorSpace PopColorSpace()
        {
            // [component1 ... componentn] soft-mask-name scn
            var csName = (string)_stack.Pop();
            switch (csName)
            {
                case "/Pattern":
                    return ColorSpace.Pattern;
                case "/DeviceGray":
                    return ColorSpace.Gray;
                case "/DeviceRGB":
                    return ColorSpace.RGB;
                case "/DeviceCMYK":
                    return ColorSpace.CMYK;
            }
            var res = _page.PdfObject.GetResource("/ColorSpace");
            if (res == null)
            {
                return ColorSpace.Unsupported;
            }

            if (!res.TryGetValue(csName, out var oo))
            {
                return ColorSpace.Unsupported;
            }

            // Array entries may be indirect, so the value is dereferenced before checking for a
            // list.
            var sr = PdfObject.Dereference(oo) as List<object>;
            string csName2 = null;
            if (sr != null)
            {
                csName2 = (string)sr[0];
            }
            else if (oo is string)
            {
                csName2 = oo as string;
            }

            if (csName2 == null)
            {
                return ColorSpace.Unsupported;
            }
            switch (csName2)
            {
                // PDF32000-2008.pdf 8.6.3 Calibrated Color Spaces
                case "/CalGray":
                    return ColorSpace.Gray;
                case "/CalRGB":
                case "/DeviceRGB":
                case "/Lab":
                    return ColorSpace.RGB;
                case "/ICCBased":
                    // ICC-based spaces are classified by their component count /N: 1 is gray, 3
                    // RGB and 4 CMYK; other counts fall through to Unsupported.
                    if (sr != null && sr.Count > 1)
                    {
                        var po = (PdfObject)sr[1];
                        switch (po.GetString("/N"))
                        {
                            case "1":
                                return ColorSpace.Gray;

                            case "3":
                                return ColorSpace.RGB;

                            case "4":
                                return ColorSpace.CMYK;
                        }
                    }
                    break;
                case "/Separation":
                    {
                        // When the current PdfObject yields an object for /DeviceCMYK, the
                        // separation is handled as CMYK; otherwise as a single tint.
                        var po = _page.PdfObject.GetPdfObject("/DeviceCMYK");
                        if (po != null)
                        {
                            return ColorSpace.CMYK;
                        }
                        return ColorSpace.Separation;
                    }
            }

            return ColorSpace.Unsupported;
        }

        /// <summary>
        /// Builds a brush from components popped for colorSpace, keeping the given alpha.
        /// Components come off last-first. Missing or unparsable components leave the channels at
        /// 0, giving black at that alpha. For Pattern the pattern name is queued on _patterns and a
        /// black brush is returned.
        /// </summary>
        private SolidColorBrush PopColor(byte alpha, ColorSpace colorSpace)
        {
            Color color = new Color();
            color.A = alpha;

            switch (colorSpace)
            {
                case ColorSpace.Gray:
                    {
                        double gray;
                        if (TryPopDouble(out gray))
                        {
                            // Gray 0.5 gives (byte)127.5 = 127 in all three channels.
                            color.R = color.G = color.B = (byte)(gray * 255);
                        }
                    }
                    break;

                case ColorSpace.RGB:
                    {
                        double r, g, b;
                        if (TryPopDouble(out b) && TryPopDouble(out g) && TryPopDouble(out r))
                        {
                            color.R = (byte)(r * 255);
                            color.G = (byte)(g * 255);
                            color.B = (byte)(b * 255);
                        }
                    }
                    break;

                case ColorSpace.CMYK:
                    {
                        double c, m, y, k;
                        if (TryPopDouble(out k) && TryPopDouble(out y) && TryPopDouble(out m) && TryPopDouble(out c))
                        {
                            // c·(k−1)+1−k equals (1−c)(1−k). Example: c 0.2 and k 0.5 give 0.8 ×
                            // 0.5 = 0.4, so R is 102.
                            color.R = (byte)((c * (k - 1) + 1 - k) * 255);
                            color.G = (byte)((m * (k - 1) + 1 - k) * 255);
                            color.B = (byte)((y * (k - 1) + 1 - k) * 255);
                        }
                    }
                    break;

                case ColorSpace.Separation:
                    {
                        double gray;
                        if (TryPopDouble(out gray))
                        {
                            // The tint is inverted: tint 1 gives 0 (black) and tint 0 gives 255
                            // (white).
                            color.R = color.G = color.B = (byte)((1 - gray) * 255);
                        }
                    }
                    break;

                case ColorSpace.Pattern:
                    if (_stack.Count > 0)
                    {
                        // Queued here and consumed by the next filling operator in FillStrokePath.
                        _patterns.Push(_stack.Pop().ToString());
                    }
                    break;
            }

            return new SolidColorBrush(color);
        }

        /// <summary>
        /// Looks the name up in the /Pattern resources and draws the pattern's content through
        /// AddInset, with its own matrix and BBox clip. A name that is not found, or whose value is
        /// not an indirect object, draws nothing.
        /// </summary>
        private void FillPattern(string key)
        {
            var pattern = _page.PdfObject.GetResource("/Pattern");
            object o;
            if (pattern != null && pattern.TryGetValue(key, out o) && o is PdfObject)
            {
                PdfObject pdfObject = o as PdfObject;
                AddInset(pdfObject);
            }
        }

        /// <summary>
        /// Draws a form XObject, pattern or annotation appearance as nested content. Graphics and
        /// text state are saved around it; TilingType 3 resets the matrix to identity; /Matrix is
        /// combined with the current matrix and /BBox becomes a clip. The page's PdfObject points
        /// at the XObject while its stream runs synchronously, so named resources resolve there,
        /// and it is restored afterwards together with PageParentForXObject. For annotations the
        /// field type or subtype chooses form controls, highlight or note handling.
        /// </summary>
        private void AddInset(PdfObject xObject, Dictionary<string, object> annot = null)
        {
            // an XObject that is already being drawn further up would draw itself again without end
            if (!_insetsInProgress.Add(xObject))
            {
                return;
            }

            SaveGraphicsState();

            // 14.3.3:type3 annot's matrix is identity
            double dTemp;
            var tilingType = xObject.GetValue("/TilingType");
            // The identity matrix replaces the whole current matrix, including any annotation
            // translation set by AddWidget.
            if (tilingType != null && Util.TryParseDouble(tilingType, out dTemp))
            {
                if ((int)dTemp == 3)
                {
                    var mat = new System.Windows.Media.Matrix(1, 0, 0, 1, 0, 0);
                    _gState.Matrix = mat;
                }
            }
            var matrix = xObject.GetValue("/Matrix") as List<object>;
            if (matrix != null)
            {
                _gState.Matrix = Util.AppendMatrix(
                    new System.Windows.Media.Matrix(
                        Util.ParseDouble(matrix[0]),
                        Util.ParseDouble(matrix[1]),
                        Util.ParseDouble(matrix[2]),
                        Util.ParseDouble(matrix[3]),
                        Util.ParseDouble(matrix[4]),
                        Util.ParseDouble(matrix[5])),
                    _gState.Matrix);
            }

            var bbox = xObject.GetValue("/BBox") as List<object>;
            if (bbox != null)
            {
                double x1 = Util.ParseDouble(bbox[0]);
                double y1 = Util.ParseDouble(bbox[1]);
                double x2 = Util.ParseDouble(bbox[2]);
                double y2 = Util.ParseDouble(bbox[3]);
                // For widgets whose BBox has a zero right or top edge, the width and height of
                // /Rect are used instead, so the clip does not collapse to nothing.
                if (annot != null && AnnotationHelper.IsWiget(annot))
                {
                    if (x2 == 0 || y2 == 0)
                    {
                        var size = GetSize(annot);
                        x2 = size.Width;
                        y2 = size.Height;
                    }
                }
                // The corners plus a repeated start form a closed rectangle; it becomes the clip
                // and is then cleared so the stream's first painting operator does not paint it.
                _gState.Path.Add(new Point(x1, y1));
                _gState.Path.Add(new Point(x1, y2));
                _gState.Path.Add(new Point(x2, y2));
                _gState.Path.Add(new Point(x2, y1));
                _gState.Path.Add(new Point(x1, y1));
                _gState.Path.Add(new Point(x1, y1));
                _gState.SetClippingPath(FillRule.Nonzero);
                _gState.Path.Clear();
            }
            var currentPdfObject = _page.PdfObject;
            var currenPageParentForXObject = xObject.PageParentForXObject;
            //两次记录游标所在位置
            _page.PdfObject = xObject;
            xObject.PageParentForXObject = currentPdfObject;
            var data = PdfPage.GetContentData(xObject);
            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader br = new BinaryReader(ms, Encoding.Default))
            {
                // Plain XObjects and patterns just run their content; signature fields are drawn
                // as content instead of being turned into controls.
                if (annot == null)
                {
                    RunLoop(br, TimeSpan.Zero);
                }
                else if (AnnotationHelper.IsWiget(annot) && AnnotationHelper.GetFieldType(annot) != "/Sig")
                {
                    _isListBox = false;
                    InitialAcroForm(br, annot);
                }
                else if (AnnotationHelper.IsHighLight(annot))
                {
                    AddHightlightStickyNote(br, annot);
                }
                else if (AnnotationHelper.IsText(annot))
                {
                    AddTextStickyNote(br, annot);
                }
                else
                {
                    RunLoop(br, TimeSpan.Zero);
                }
            }
            // Restoring in reverse order of the swap puts resource lookup back on the outer
            // object, which may itself be an XObject when forms nest.
            _page.PdfObject = currentPdfObject;
            xObject.PageParentForXObject = currenPageParentForXObject;

            RestoreGraphicsState();
            // Removing the guard entry lets the same XObject be drawn again by a later, non-nested
            // Do.
            _insetsInProgress.Remove(xObject);
        }
        /// <summary>
        /// Turns a widget's appearance stream into an interactive WPF control chosen by field type
        /// /Tx, /Ch or /Btn. The stream still runs, but through a RunLoop filter: Tj and TJ
        /// operands are collected into renderString instead of drawn, so the field's text does not
        /// also appear as page text. Other field types leave the stream unread.
        /// </summary>
        private void InitialAcroForm(BinaryReader br, Dictionary<string, object> annot)
        {
            var formType = AnnotationHelper.GetFieldType(annot);
            var FieldFullName = AnnotationHelper.GetFieldFullName(annot);
            var parent = AnnotationHelper.GetParent(annot);
            var Ff = AnnotationHelper.GetFf(annot);
            string renderString = "";
            switch (formType)
            {
                case "/Tx":
                    RunLoop(br, TimeSpan.Zero, (tok) =>
                    {
                        switch (tok)
                        {
                            case "TJ":
                            case "Tj":
                                renderString += _tState.GetString(_stack.Pop() as byte[]);
                                return false;
                            default:
                                return true;
                        }
                    });
                    // The Ff value chooses between password box and text box; the collected
                    // appearance text becomes their content, replacing any /V value set when the
                    // control was created. Z-index 1 keeps the control above the drawn content.
                    if (IsPasswordBox(Ff))
                    {
                        var passwordBox = ShowFormPasswordBox(annot);
                        SetAppearnce(passwordBox, annot);
                        passwordBox.Password = renderString;
                        Panel.SetZIndex(passwordBox, 1);
                        passwordBox.BorderThickness = new Thickness(0);
                        passwordBox.MinHeight = 0;
                        passwordBox.MinWidth = 0;
                    }
                    else
                    {
                        var textBox = ShowFormTextBox(annot);
                        SetAppearnce(textBox, annot);
                        textBox.Text = renderString;
                        Panel.SetZIndex(textBox, 1);
                        textBox.BorderThickness = new Thickness(0);
                        textBox.IsReadOnly = IsReadOnly(Ff);
                    }
                    break;
                case "/Ch":
                    var itemsControl = ShowFormChoice(annot);
                    int selectIndex = -1;
                    // The first entry of the /I array becomes the selected index; without /I
                    // nothing is selected (-1).
                    if (annot.ContainsKey("/I"))
                    {
                        var indexList = annot["/I"] as List<object>;
                        if (indexList != null)
                        {
                            selectIndex = Convert.ToInt32(indexList[0].ToString());
                        }
                    }
                    (itemsControl as Selector).SelectedIndex = selectIndex;
                    SetAppearnce(itemsControl, annot);
                    Panel.SetZIndex(itemsControl, 1);
                    itemsControl.BorderThickness = new Thickness(0);
                    renderString = "";
                    //Get renderString
                    RunLoop(br, TimeSpan.Zero, (tok) =>
                    {
                        switch (tok)
                        {
                            case "TJ":
                            case "Tj":
                                renderString += _tState.GetString(_stack.Pop() as byte[]);
                                return false;
                            case "F":
                            case "f":
                                return !_isListBox;
                            default:
                                return true;
                        }
                    });
                    break;
                case "/Btn":
                    // Ff is tested in the order pushbutton, check box, radio button; the helpers
                    // below define how the bits decide this.
                    if (IsButton(Ff))
                    {
                        var button = ShowFormButton<Button>(annot);
                        // The /MK /CA entry, decoded with PdfEncoding, becomes the button caption.
                        SetAppearnce(button, annot, (tok,mkChild) =>
                        {
                            if (tok == "/CA")
                            {
                                button.Content = PdfEncoding.GetString(mkChild as byte[]);
                            }
                        });
                        SetControlButtonTemplate(button);
                    }
                    else if (IsCheckBox(Ff))
                    {
                        var checkBox = ShowFormButton<CheckBox>(annot, (buttonbase) =>
                        {
                            AlignAtCenter(buttonbase, 12);
                        });
                        SetAppearnce(checkBox, annot);
                        // Checked unless the appearance state /AS is /Off.
                        checkBox.IsChecked = annot["/AS"].ToString() == "/Off" ? false : true;
                        SetControlCheckBoxTemplate(checkBox);
                    }
                    else if (IsRadioButton(Ff))
                    {
                        var radioButton = ShowFormButton<RadioButton>(annot, (buttonbase) =>
                        {
                            AlignAtCenter(buttonbase, 20);
                        });
                        SetAppearnce(radioButton, annot, null, null, new SolidColorBrush(Colors.White), new SolidColorBrush(Colors.Black));
                        // Radio buttons of one field share its full name as GroupName, so WPF
                        // clears the others of that field when one is selected.
                        radioButton.GroupName = FieldFullName;
                        radioButton.IsChecked = annot["/AS"].ToString() == "/Off" ? false : true;
                        SetControlRadioButtonTemplate(radioButton);
                    }
                    renderString = "";
                    RunLoop(br, TimeSpan.Zero, (tok) =>
                    {
                        switch (tok)
                        {
                            case "TJ":
                            case "Tj":
                                renderString += _tState.GetString(_stack.Pop() as byte[]);
                                return false;
                            default:
                                return true;
                        }
                    });
                    break;
            }

        }
        /// <summary>
        /// Applies colours and font to a form control. /MK entries other than /BC and /BG go to
        /// mkCallback. The default appearance string /DA, from the annotation or else its parent,
        /// has its slashes removed and is split on spaces: the two tokens before Tf give font
        /// family and size, the three before rg an RGB colour. Example: "/Helv 12 Tf 0 0 1 rg"
        /// gives family "Helv", size 12 and blue text. Defaults are a transparent background and
        /// black foreground.
        /// </summary>
        private void SetAppearnce(Control control, Dictionary<string, object> annot, Action<string,object> mkCallback = null, SolidColorBrush borderBrush = null, SolidColorBrush backgroundBrush = null, SolidColorBrush foregroundBrush = null)
        {
            object tempvalue = null;
            if (backgroundBrush == null)
            {
                backgroundBrush = new SolidColorBrush(Colors.Transparent);
            }
            if (foregroundBrush == null)
            {
                foregroundBrush = new SolidColorBrush(Colors.Black);
            }
            if (annot.TryGetValue("/MK", out tempvalue))
            {
                var MkDic = tempvalue as Dictionary<string, object>;
                foreach (var mk in MkDic)
                {
                    if (mk.Key == "/BC" || mk.Key == "/BG")
                    {
                    }
                    else if (mkCallback != null)
                    {
                        mkCallback(mk.Key, mk.Value);
                    }
                }
            }
            byte[] datavalue = null;
            if (annot.TryGetValue("/DA", out tempvalue))
            {
                datavalue = tempvalue as byte[];
            }
            else
            {
                var parent = AnnotationHelper.GetParent(annot);
                if (parent != null)
                {
                    datavalue = parent.GetValue("/DA") as byte[];
                }
            }
            if (datavalue != null)
            {
                string dastring = Encoding.Default.GetString(datavalue, 0, datavalue.Length).Replace("/", "");
                var strs = dastring.Split(' ');
                FontFamily fontfamily = null;
                double fontsize = 0;
                Color fontColor = Colors.Black;
                for (int j = 0; j < strs.Length; j++)
                {
                    if (strs[j] == "Tf")
                    {
                        fontfamily = new FontFamily(strs[j - 2]);
                        fontsize = double.Parse(strs[j - 1], System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (strs[j] == "rg")
                    {

                        double r = double.Parse(strs[j - 3], System.Globalization.CultureInfo.InvariantCulture);
                        double g = double.Parse(strs[j - 2], System.Globalization.CultureInfo.InvariantCulture);
                        double b = double.Parse(strs[j - 1], System.Globalization.CultureInfo.InvariantCulture);

                        fontColor = Color.FromArgb(255, (byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
                        foregroundBrush = new SolidColorBrush(fontColor);
                    }
                }
                // A zero or absent size keeps the control's own font size.
                if (fontsize > 0)
                {
                    control.FontSize = fontsize;
                }
                control.Foreground = foregroundBrush;
                if (fontfamily != null)
                {
                    control.FontFamily = fontfamily;
                }
            }
            // These assignments run whether or not /DA existed; foreground is set once more so a
            // /DA colour still applies.
            control.BorderBrush = borderBrush;
            control.Background = backgroundBrush;
            control.Foreground = foregroundBrush;
        }
        /// <summary>
        /// Sizes the element to the width and height of /Rect in PDF units.
        /// </summary>
        private void SetElementSize(FrameworkElement element, Dictionary<string, object> annot)
        {
            var size = GetSize(annot);
            element.Width = size.Width;
            element.Height = size.Height;
        }
        private Point GetStartPoint(Dictionary<string, object> annot)
        {
            var rect = AnnotationHelper.GetRect(annot);
            return new Point(rect.X, rect.Y);
        }
        /// <summary>
        /// One component gives gray, three RGB and four CMYK via (1−c)(1−k); an empty array gives
        /// transparent and any other count white. Components must parse as invariant-culture
        /// doubles.
        /// </summary>
        private Color GetColorbyCount(List<object> listObj)
        {
            if (listObj.Count == 0)
            {
                return Colors.Transparent;
            }
            double[] colors = new double[listObj.Count];
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = Double.Parse(listObj[i].ToString(), System.Globalization.CultureInfo.InvariantCulture);
            }

            if (colors.Length == 1)
            {
                return Color.FromArgb(255, (byte)(colors[0] * 255), (byte)(colors[0] * 255), (byte)(colors[0] * 255));
            }
            else if (colors.Length == 3)
            {
                return Color.FromArgb(255, (byte)(colors[0] * 255), (byte)(colors[1] * 255), (byte)(colors[2] * 255));
            }
            else if (colors.Length == 4)
            {
                double cc = colors[0];
                double m = colors[1];
                double y = colors[2];
                double k = colors[3];

                byte r = (byte)((cc * (k - 1) + 1 - k) * 255);
                byte g = (byte)((m * (k - 1) + 1 - k) * 255);
                byte b = (byte)((y * (k - 1) + 1 - k) * 255);
                return Color.FromArgb(255, r, g, b);
            }
            return Colors.White;
        }
        /// <summary>
        /// Parses the combo box template from XAML on each call and applies it only when loading
        /// succeeded; its content area shows a fixed blank text block.
        /// </summary>
        private void SetControlComboBoxTemplate(ComboBox comboBox)
        {
            ControlTemplate controlTemplate = null;
            const string xaml = @"<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' 
         xmlns:System='clr-namespace:System;assembly=mscorlib' TargetType='ComboBox'>
        <Grid>
                            <Grid.Resources>
<Style x:Name='comboToggleStyle' TargetType='ToggleButton'>
                                    <Setter Property='Foreground' Value='#FF333333'/>
                                    <Setter Property='Background' Value='#FF1F3B53'/>
                                    <Setter Property='BorderBrush'>
                                        <Setter.Value>
                                            <LinearGradientBrush EndPoint='0.5,1' StartPoint='0.5,0'>
                                                <GradientStop Color='#FFA3AEB9' Offset='0'/>
                                                <GradientStop Color='#FF8399A9' Offset='0.375'/>
                                                <GradientStop Color='#FF718597' Offset='0.375'/>
                                                <GradientStop Color='#FF617584' Offset='1'/>
                                            </LinearGradientBrush>
                                        </Setter.Value>
                                    </Setter>
                                    <Setter Property='BorderThickness' Value='1'/>
                                    <Setter Property='Padding' Value='3'/>
                                    <Setter Property='Template'>
                                        <Setter.Value>
                                            <ControlTemplate TargetType='ToggleButton'>
                                                <Grid>
                                                    <VisualStateManager.VisualStateGroups>
                                                        <VisualStateGroup x:Name='CommonStates'>
                                                            <VisualState x:Name='Normal'/>
                                                            <VisualState x:Name='MouseOver'>
                                                                <Storyboard>
                                                                    <DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='BackgroundOverlay'/>
                                                                    <DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='BackgroundGradient'/>
                                                                    <ColorAnimation Duration='0' To='#7FFFFFFF' Storyboard.TargetProperty='(Shape.Fill).(GradientBrush.GradientStops)[3].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
                                                                    <ColorAnimation Duration='0' To='#CCFFFFFF' Storyboard.TargetProperty='(Shape.Fill).(GradientBrush.GradientStops)[2].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
                                                                    <ColorAnimation Duration='0' To='#F2FFFFFF' Storyboard.TargetProperty='(Shape.Fill).(GradientBrush.GradientStops)[1].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
                                                                </Storyboard>
                                                            </VisualState>
                                                            <VisualState x:Name='Pressed'>
                                                                <Storyboard>
                                                                    <DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='BackgroundOverlay2'/>
                                                                    <DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='(UIElement.Opacity)' Storyboard.TargetName='Highlight'/>
                                                                    <DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='BackgroundGradient'/>
                                                                    <ColorAnimation Duration='0' To='#E5FFFFFF' Storyboard.TargetProperty='(Shape.Fill).(GradientBrush.GradientStops)[1].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
                                                                    <ColorAnimation Duration='0' To='#BCFFFFFF' Storyboard.TargetProperty='(Shape.Fill).(GradientBrush.GradientStops)[2].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
                                                                    <ColorAnimation Duration='0' To='#6BFFFFFF' Storyboard.TargetProperty='(Shape.Fill).(GradientBrush.GradientStops)[3].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
                                                                    <ColorAnimation Duration='0' To='#F2FFFFFF' Storyboard.TargetProperty='(Shape.Fill).(GradientBrush.GradientStops)[0].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
                                                                </Storyboard>
                                                            </VisualState>
                                                            <VisualState x:Name='Disabled'/>
                                                        </VisualStateGroup>
                                                        <VisualStateGroup x:Name='CheckStates'>
                                                            <VisualState x:Name='Checked'>
                                                                <Storyboard>
                                                                    <DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='(UIElement.Opacity)' Storyboard.TargetName='BackgroundOverlay3'/>
                                                                    <DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='(UIElement.Opacity)' Storyboard.TargetName='Highlight'/>
                                                                    <DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='(UIElement.Opacity)' Storyboard.TargetName='BackgroundGradient2'/>
                                                                    <DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='BackgroundGradient'/>
                                                                    <ColorAnimation Duration='0' To='#E5FFFFFF' Storyboard.TargetProperty='(Shape.Fill).(GradientBrush.GradientStops)[1].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient2'/>
                                                                    <ColorAnimation Duration='0' To='#BCFFFFFF' Storyboard.TargetProperty='(Shape.Fill).(GradientBrush.GradientStops)[2].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient2'/>
                                                                    <ColorAnimation Duration='0' To='#6BFFFFFF' Storyboard.TargetProperty='(Shape.Fill).(GradientBrush.GradientStops)[3].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient2'/>
                                                                    <ColorAnimation Duration='0' To='#F2FFFFFF' Storyboard.TargetProperty='(Shape.Fill).(GradientBrush.GradientStops)[0].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient2'/>
                                                                </Storyboard>
                                                            </VisualState>
                                                            <VisualState x:Name='Unchecked'/>
                                                        </VisualStateGroup>
                                                        <VisualStateGroup x:Name='FocusStates'>
                                                            <VisualState x:Name='Focused'>
                                                                <Storyboard>
                                                                    <ObjectAnimationUsingKeyFrames Duration='0' Storyboard.TargetProperty='Visibility' Storyboard.TargetName='FocusVisualElement'>
                                                                        <DiscreteObjectKeyFrame KeyTime='0'>
                                                                            <DiscreteObjectKeyFrame.Value>
                                                                                <Visibility>Visible</Visibility>
                                                                            </DiscreteObjectKeyFrame.Value>
                                                                        </DiscreteObjectKeyFrame>
                                                                    </ObjectAnimationUsingKeyFrames>
                                                                </Storyboard>
                                                            </VisualState>
                                                            <VisualState x:Name='Unfocused'/>
                                                        </VisualStateGroup>
                                                    </VisualStateManager.VisualStateGroups>
                                                    <Rectangle x:Name='Background' Fill='{TemplateBinding Background}' RadiusY='3' RadiusX='3' Stroke='{TemplateBinding BorderBrush}' StrokeThickness='{TemplateBinding BorderThickness}'/>
                                                    <Rectangle x:Name='BackgroundOverlay' Fill='#FF448DCA' Opacity='0' RadiusY='3' RadiusX='3' Stroke='#00000000' StrokeThickness='{TemplateBinding BorderThickness}'/>
                                                    <Rectangle x:Name='BackgroundOverlay2' Fill='#FF448DCA' Opacity='0' RadiusY='3' RadiusX='3' Stroke='#00000000' StrokeThickness='{TemplateBinding BorderThickness}'/>
                                                    <Rectangle x:Name='BackgroundGradient' Opacity='0' Margin='{TemplateBinding BorderThickness}' RadiusY='2' RadiusX='2' Stroke='#FFFFFFFF' StrokeThickness='1'>
                                                        <Rectangle.Fill>
                                                            <LinearGradientBrush EndPoint='.7,1' StartPoint='.7,0'>
                                                                <GradientStop Color='#FFFFFFFF' Offset='0'/>
                                                                <GradientStop Color='#F9FFFFFF' Offset='0.375'/>
                                                                <GradientStop Color='#E5FFFFFF' Offset='0.625'/>
                                                                <GradientStop Color='#C6FFFFFF' Offset='1'/>
                                                            </LinearGradientBrush>
                                                        </Rectangle.Fill>
                                                    </Rectangle>
                                                    <Rectangle x:Name='BackgroundOverlay3' Fill='#FF448DCA' Opacity='0' RadiusY='3' RadiusX='3' Stroke='#00000000' StrokeThickness='{TemplateBinding BorderThickness}'/>
                                                    <Rectangle x:Name='BackgroundGradient2' Margin='{TemplateBinding BorderThickness}' Opacity='0' RadiusY='2' RadiusX='2' Stroke='#FFFFFFFF' StrokeThickness='1'>
                                                        <Rectangle.Fill>
                                                            <LinearGradientBrush EndPoint='.7,1' StartPoint='.7,0'>
                                                                <GradientStop Color='#FFFFFFFF' Offset='0'/>
                                                                <GradientStop Color='#F9FFFFFF' Offset='0.375'/>
                                                                <GradientStop Color='#E5FFFFFF' Offset='0.625'/>
                                                                <GradientStop Color='#C6FFFFFF' Offset='1'/>
                                                            </LinearGradientBrush>
                                                        </Rectangle.Fill>
                                                    </Rectangle>
                                                    <Rectangle x:Name='Highlight' IsHitTestVisible='false' Margin='{TemplateBinding BorderThickness}' Opacity='0' RadiusY='2' RadiusX='2' Stroke='#FF6DBDD1' StrokeThickness='1'/>
                                                    <ContentPresenter x:Name='contentPresenter' ContentTemplate='{TemplateBinding ContentTemplate}' Content='{TemplateBinding Content}' HorizontalAlignment='{TemplateBinding HorizontalContentAlignment}' Margin='{TemplateBinding Padding}' VerticalAlignment='{TemplateBinding VerticalContentAlignment}'/>
                                                    <Rectangle x:Name='FocusVisualElement' IsHitTestVisible='false' Margin='1' RadiusY='3.5' RadiusX='3.5' Stroke='#FF6DBDD1' StrokeThickness='1' Visibility='Collapsed'/>
                                                </Grid>
                                            </ControlTemplate>
                                        </Setter.Value>
                                    </Setter>
                                </Style>
                                <ControlTemplate x:Key='ValidationToolTipTemplate'>
                                    <Grid x:Name='Root' Margin='5,0' Opacity='0' RenderTransformOrigin='0,0'>
                                        <Grid.RenderTransform>
                                            <TranslateTransform x:Name='xform' X='-25'/>
                                        </Grid.RenderTransform>
                                        <VisualStateManager.VisualStateGroups>
                                            <VisualStateGroup x:Name='OpenStates'>
                                                <VisualStateGroup.Transitions>
                                                    <VisualTransition GeneratedDuration='0'/>
                                                    <VisualTransition GeneratedDuration='0:0:0.2' To='Open'>
                                                        <Storyboard>
                                                            <DoubleAnimation Duration='0:0:0.2' To='0' Storyboard.TargetProperty='X' Storyboard.TargetName='xform'>
                                                                <DoubleAnimation.EasingFunction>
                                                                    <BackEase Amplitude='.3' EasingMode='EaseOut'/>
                                                                </DoubleAnimation.EasingFunction>
                                                            </DoubleAnimation>
                                                            <DoubleAnimation Duration='0:0:0.2' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='Root'/>
                                                        </Storyboard>
                                                    </VisualTransition>
                                                </VisualStateGroup.Transitions>
                                                <VisualState x:Name='Closed'>
                                                    <Storyboard>
                                                        <DoubleAnimation Duration='0' To='0' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='Root'/>
                                                    </Storyboard>
                                                </VisualState>
                                                <VisualState x:Name='Open'>
                                                    <Storyboard>
                                                        <DoubleAnimation Duration='0' To='0' Storyboard.TargetProperty='X' Storyboard.TargetName='xform'/>
                                                        <DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='Root'/>
                                                    </Storyboard>
                                                </VisualState>
                                            </VisualStateGroup>
                                        </VisualStateManager.VisualStateGroups>
                                        <Border Background='#052A2E31' CornerRadius='5' Margin='4,4,-4,-4'/>
                                        <Border Background='#152A2E31' CornerRadius='4' Margin='3,3,-3,-3'/>
                                        <Border Background='#252A2E31' CornerRadius='3' Margin='2,2,-2,-2'/>
                                        <Border Background='#352A2E31' CornerRadius='2' Margin='1,1,-1,-1'/>
                                        <Border Background='#FFDC000C' CornerRadius='2'/>
                                        <Border CornerRadius='2'>
                                            <TextBlock Foreground='White' MaxWidth='250' Margin='8,4,8,4' TextWrapping='Wrap' Text='{Binding (Validation.Errors)[0].ErrorContent}' UseLayoutRounding='false'/>
                                        </Border>
                                    </Grid>
                                </ControlTemplate>                               
                            </Grid.Resources>
                            <VisualStateManager.VisualStateGroups>
                                <VisualStateGroup x:Name='CommonStates'>
                                    <VisualState x:Name='Normal'/>
                                    <VisualState x:Name='MouseOver'/>
                                    <VisualState x:Name='Disabled'>
                                        <Storyboard>
                                            <DoubleAnimation Duration='00:00:00' To='.55' Storyboard.TargetProperty='(UIElement.Opacity)' Storyboard.TargetName='DisabledVisualElement'/>
                                        </Storyboard>
                                    </VisualState>
                                </VisualStateGroup>
                                <VisualStateGroup x:Name='FocusStates'>
                                    <VisualState x:Name='Focused'>
                                        <Storyboard>
                                            <DoubleAnimation Duration='00:00:00' To='1' Storyboard.TargetProperty='(UIElement.Opacity)' Storyboard.TargetName='FocusVisualElement'/>
                                        </Storyboard>
                                    </VisualState>
                                    <VisualState x:Name='Unfocused'/>
                                    <VisualState x:Name='FocusedDropDown'>
                                        <Storyboard>
                                            <ObjectAnimationUsingKeyFrames Duration='00:00:00' Storyboard.TargetProperty='(UIElement.Visibility)' Storyboard.TargetName='PopupBorder'>
                                                <DiscreteObjectKeyFrame KeyTime='00:00:00'>
                                                    <DiscreteObjectKeyFrame.Value>
                                                        <Visibility>Visible</Visibility>
                                                    </DiscreteObjectKeyFrame.Value>
                                                </DiscreteObjectKeyFrame>
                                            </ObjectAnimationUsingKeyFrames>
                                        </Storyboard>
                                    </VisualState>
                                </VisualStateGroup>
                                <VisualStateGroup x:Name='ValidationStates'>
                                    <VisualState x:Name='Valid'/>
                                    <VisualState x:Name='InvalidUnfocused'>
                                        <Storyboard>
                                            <ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='Visibility' Storyboard.TargetName='ValidationErrorElement'>
                                                <DiscreteObjectKeyFrame KeyTime='0'>
                                                    <DiscreteObjectKeyFrame.Value>
                                                        <Visibility>Visible</Visibility>
                                                    </DiscreteObjectKeyFrame.Value>
                                                </DiscreteObjectKeyFrame>
                                            </ObjectAnimationUsingKeyFrames>
                                        </Storyboard>
                                    </VisualState>
                                    <VisualState x:Name='InvalidFocused'>
                                        <Storyboard>
                                            <ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='Visibility' Storyboard.TargetName='ValidationErrorElement'>
                                                <DiscreteObjectKeyFrame KeyTime='0'>
                                                    <DiscreteObjectKeyFrame.Value>
                                                        <Visibility>Visible</Visibility>
                                                    </DiscreteObjectKeyFrame.Value>
                                                </DiscreteObjectKeyFrame>
                                            </ObjectAnimationUsingKeyFrames>
                                            <ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='IsOpen' Storyboard.TargetName='validationTooltip'>
                                                <DiscreteObjectKeyFrame KeyTime='0'>
                                                    <DiscreteObjectKeyFrame.Value>
                                                 <System:Boolean>True</System:Boolean>
                                                    </DiscreteObjectKeyFrame.Value>
                                                </DiscreteObjectKeyFrame>
                                            </ObjectAnimationUsingKeyFrames>
                                        </Storyboard>
                                    </VisualState>
                                </VisualStateGroup>
                            </VisualStateManager.VisualStateGroups>
                            <Border x:Name='ContentPresenterBorder' Background='{TemplateBinding Background}'>
                                <Grid>
                                    <ToggleButton x:Name='DropDownToggle' BorderBrush='{TemplateBinding BorderBrush}' BorderThickness='{TemplateBinding BorderThickness}' Background='{TemplateBinding Background}' HorizontalAlignment='Stretch' HorizontalContentAlignment='Right' Margin='0' Style='{StaticResource comboToggleStyle}' VerticalAlignment='Stretch'>
                                       <Path x:Name='BtnArrow' Data='F1 M 301.14,-189.041L 311.57,-189.041L 306.355,-182.942L 301.14,-189.041 Z ' HorizontalAlignment='Right' Height='4' Margin='0,0,6,0' Stretch='Uniform' Width='8'>
                                            <Path.Fill>
                                                <SolidColorBrush x:Name='BtnArrowColor' Color='#FF333333'/>
                                            </Path.Fill>
                                        </Path>
                                    </ToggleButton>
                                    <ContentPresenter x:Name='ContentPresenter' HorizontalAlignment='{TemplateBinding HorizontalContentAlignment}' Margin='{TemplateBinding Padding}' VerticalAlignment='{TemplateBinding VerticalContentAlignment}'>
                                       <TextBlock Text=' '/>
                                    </ContentPresenter>
                                </Grid>
                            </Border>
                            <Rectangle x:Name='DisabledVisualElement' Fill='White' IsHitTestVisible='false' Opacity='0' RadiusY='3' RadiusX='3'/>
                            <Rectangle x:Name='FocusVisualElement' IsHitTestVisible='false' Margin='1' Opacity='0' RadiusY='2' RadiusX='2' Stroke='#FF6DBDD1' StrokeThickness='1'/>
                            <Border x:Name='ValidationErrorElement' BorderBrush='#FFDB000C' BorderThickness='1' CornerRadius='1' Visibility='Collapsed'>
                                <ToolTipService.ToolTip>
                                    <ToolTip x:Name='validationTooltip' DataContext='{Binding RelativeSource={RelativeSource TemplatedParent}}' Placement='Right' PlacementTarget='{Binding RelativeSource={RelativeSource TemplatedParent}}' Template='{StaticResource ValidationToolTipTemplate}'>
                                        <ToolTip.Triggers>
                                            <EventTrigger RoutedEvent='Canvas.Loaded'>
                                                <BeginStoryboard>
                                                    <Storyboard>
                                                        <ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='IsHitTestVisible' Storyboard.TargetName='validationTooltip'>
                                                            <DiscreteObjectKeyFrame KeyTime='0'>
                                                                <DiscreteObjectKeyFrame.Value>
                                                           <System:Boolean>True</System:Boolean>
                                                                 </DiscreteObjectKeyFrame.Value>
                                                            </DiscreteObjectKeyFrame>
                                                        </ObjectAnimationUsingKeyFrames>
                                                    </Storyboard>
                                                </BeginStoryboard>
                                            </EventTrigger>
                                        </ToolTip.Triggers>
                                    </ToolTip>
                                </ToolTipService.ToolTip>
                                <Grid Background='Transparent' HorizontalAlignment='Right' Height='12' Margin='1,-4,-4,0' VerticalAlignment='Top' Width='12'>
                                    <Path Data='M 1,0 L6,0 A 2,2 90 0 1 8,2 L8,7 z' Fill='#FFDC000C' Margin='1,3,0,0'/>
                                    <Path Data='M 0,0 L2,0 L 8,6 L8,8' Fill='#ffffff' Margin='1,3,0,0'/>
                                </Grid>
                            </Border>
                            <Popup x:Name='Popup'>
                                <Border x:Name='PopupBorder' BorderBrush='{TemplateBinding BorderBrush}' BorderThickness='{TemplateBinding BorderThickness}' CornerRadius='3' HorizontalAlignment='Stretch' Height='Auto'>
                                    <Border.Background>
                                        <LinearGradientBrush EndPoint='0.5,1' StartPoint='0.5,0'>
                                            <GradientStop Color='#FFFFFFFF' Offset='0'/>
                                            <GradientStop Color='#FFFEFEFE' Offset='1'/>
                                        </LinearGradientBrush>
                                    </Border.Background>
                                    <ScrollViewer x:Name='ScrollViewer' BorderThickness='0' Padding='1'>
                                        <ItemsPresenter/>
                                    </ScrollViewer>
                                </Border>
                            </Popup>
                        </Grid>
			</ControlTemplate>";
            controlTemplate = PlatformIndependent.C1LoadXaml<System.Windows.Controls.ControlTemplate>(xaml);
            if (controlTemplate != null)
            {
                comboBox.Template = controlTemplate;
            }
        }
        /// <summary>
        /// AnnotationHelper.ParseFfCore at position 18 of Ff decides between a combo box and a list
        /// box.
        /// </summary>
        private ItemsControl ShowFormChoice(Dictionary<string, object> annot)
        {
            uint Ff = AnnotationHelper.GetFf(annot);
            bool isComboBox = IsCombobox(Ff);
            if (isComboBox)
            {
                return ShowFormComboBox(annot);
            }
            return ShowFormListBox(annot);
        }
        /// <summary>
        /// Creates the list box only while the parser's entry for this annotation is still the null
        /// placeholder: it is sized, placed, filled with options and stored. Later calls return the
        /// stored control. Every call sets _isListBox, which InitialAcroForm's filter reads.
        /// </summary>
        private ListBox ShowFormListBox(Dictionary<string, object> annot)
        {
            ListBox listBox = null;
            if (_page.Parser._dicFormFieldControl[annot] == null)
            {
                listBox = new ListBox();
                SetElementSize(listBox, annot);
                InitElementTransform(annot, listBox);
                InitChProperty(annot, listBox);
                _page.Parser._dicFormFieldControl[annot] = listBox;
            }
            listBox = _page.Parser._dicFormFieldControl[annot] as ListBox;
            _isListBox = true;
            return listBox;
        }

        /// <summary>
        /// Same create-once pattern as ShowFormListBox, but _isListBox is left as it is, so fills
        /// in the appearance still run.
        /// </summary>
        private ComboBox ShowFormComboBox(Dictionary<string, object> annot)
        {
            ComboBox comboBox = null;
            if (_page.Parser._dicFormFieldControl[annot] == null)
            {
                comboBox = new ComboBox();
                SetElementSize(comboBox, annot);
                InitElementTransform(annot, comboBox);
                InitChProperty(annot, comboBox);
                _page.Parser._dicFormFieldControl[annot] = comboBox;
            }
            comboBox = _page.Parser._dicFormFieldControl[annot] as ComboBox;
            return comboBox;
        }
        /// <summary>
        /// Fills items from /Opt of the widget or, when absent, of its parent field. Each entry is
        /// either a string or an array whose second element is displayed; arrays with fewer than
        /// two elements are skipped.
        /// </summary>
        private void InitChProperty(Dictionary<string, object> annot, ItemsControl itemsControl)
        {
            object optObj = null;
            if (!annot.TryGetValue("/Opt", out optObj))
            {
                var parent = AnnotationHelper.GetParent(annot);
                if (parent != null)
                {
                    optObj = parent.GetValue("/Opt");
                }
            }
            var optList = optObj as List<object>;
            if (optList == null)
            {
                return;
            }
            for (int i = 0; i < optList.Count; i++)
            {
                var item = optList[i] as List<object>;
                if (item != null)
                {
                    if (item.Count > 1)
                    {
                        var imgByte = item[1] as byte[];
                        string text = PdfEncoding.GetString(imgByte);
                        itemsControl.Items.Add(text);
                    }
                }
                else {

                    var imgByte = optList[i] as byte[];
                    string text = PdfEncoding.GetString(imgByte);
                    itemsControl.Items.Add(text);
                }
            }
        }
        private bool IsCombobox(uint Ff)
        {
            return AnnotationHelper.ParseFfCore(Ff, 18);
        }

        /// <summary>
        /// Same loading pattern as the other templates: parsed from XAML per call and applied only
        /// when loading returned a template.
        /// </summary>
        private void SetControlPasswordBoxTemplate(PasswordBox passwordBox)
        {
            ControlTemplate controlTemplate = null;

            const string xaml = @"<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
	xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
	xmlns:System='clr-namespace:System;assembly=mscorlib' TargetType='PasswordBox'>
       <Grid Background='Transparent'>
    <Grid.Resources>   
              <ControlTemplate x:Key='PhoneDisabledPasswordBoxTemplate' TargetType='PasswordBox'>
            <Border x:Name='ContentElement' BorderThickness='0' Margin='{StaticResource PhonePasswordBoxInnerMargin}' Padding='{TemplateBinding Padding}'/>
        </ControlTemplate>
       </Grid.Resources>
                            <VisualStateManager.VisualStateGroups>
                                <VisualStateGroup x:Name='CommonStates'>
                                    <VisualState x:Name='Normal'/>
                                    <VisualState x:Name='MouseOver'/>
                                    <VisualState x:Name='Disabled'>
                                        <Storyboard>
                                            <ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='Visibility' Storyboard.TargetName='EnabledBorder'>
                                                <DiscreteObjectKeyFrame KeyTime='0'>
                                                    <DiscreteObjectKeyFrame.Value>
                                                        <Visibility>Collapsed</Visibility>
                                                    </DiscreteObjectKeyFrame.Value>
                                                </DiscreteObjectKeyFrame>
                                            </ObjectAnimationUsingKeyFrames>
                                            <ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='Visibility' Storyboard.TargetName='DisabledBorder'>
                                                <DiscreteObjectKeyFrame KeyTime='0'>
                                                    <DiscreteObjectKeyFrame.Value>
                                                        <Visibility>Visible</Visibility>
                                                    </DiscreteObjectKeyFrame.Value>
                                                </DiscreteObjectKeyFrame>
                                            </ObjectAnimationUsingKeyFrames>
                                        </Storyboard>
                                    </VisualState>
                                </VisualStateGroup>
                                <VisualStateGroup x:Name='FocusStates'>
                                    <VisualState x:Name='Focused'>
                                        <Storyboard>
                                            <ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='Background' Storyboard.TargetName='EnabledBorder'>
                                                <DiscreteObjectKeyFrame KeyTime='0' Value='{StaticResource PhoneTextBoxEditBackgroundBrush}'/>
                                            </ObjectAnimationUsingKeyFrames>
                                            <ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='BorderBrush' Storyboard.TargetName='EnabledBorder'>
                                                <DiscreteObjectKeyFrame KeyTime='0' Value='{StaticResource PhoneTextBoxEditBorderBrush}'/>
                                            </ObjectAnimationUsingKeyFrames>
                                        </Storyboard>
                                    </VisualState>
                                    <VisualState x:Name='Unfocused'/>
                                </VisualStateGroup>
                            </VisualStateManager.VisualStateGroups>
                            <Border x:Name='EnabledBorder' BorderBrush='{TemplateBinding BorderBrush}' BorderThickness='0' Background='{TemplateBinding Background}' Margin='0'>
                                <Border x:Name='ContentElement' BorderThickness='0' Margin='0' Padding='0'/>
                            </Border>
                            <Border x:Name='DisabledBorder' BorderBrush='{StaticResource PhoneDisabledBrush}' BorderThickness='{TemplateBinding BorderThickness}' Background='Transparent' Margin='0' Visibility='Collapsed'>
                                <PasswordBox x:Name='DisabledContent' Background='Transparent' Foreground='{StaticResource PhoneDisabledBrush}' Password='{TemplateBinding Password}' PasswordChar='{TemplateBinding PasswordChar}' Template='{StaticResource PhoneDisabledPasswordBoxTemplate}'/>
                            </Border>
                        </Grid>
		</ControlTemplate>";
            controlTemplate = PlatformIndependent.C1LoadXaml<System.Windows.Controls.ControlTemplate>(xaml);
            if (controlTemplate != null)
            {
                passwordBox.Template = controlTemplate;
            }
        }
        /// <summary>
        /// Created once per annotation like the other controls; the box comes from the text state's
        /// GetTextBox, and /V, decoded with PdfEncoding, becomes its first text.
        /// </summary>
        private TextBox ShowFormTextBox(Dictionary<string, object> annot)
        {
            TextBox textBox = null;
            if (_page.Parser._dicFormFieldControl[annot] == null)
            {

                textBox = _tState.GetTextBox();
                SetElementSize(textBox, annot);
                InitElementTransform(annot, textBox);
                object valueObject = null;
                if (annot.TryGetValue("/V", out valueObject))
                {
                    var imgByte = valueObject as byte[];
                    textBox.Text = PdfEncoding.GetString(imgByte);
                }
                _page.Parser._dicFormFieldControl[annot] = textBox;
            }
            textBox = _page.Parser._dicFormFieldControl[annot] as TextBox;
            return textBox;
        }
        /// <summary>
        /// Same create-once pattern as ShowFormTextBox, with /V as the initial password.
        /// </summary>
        private PasswordBox ShowFormPasswordBox(Dictionary<string, object> annot)
        {
            PasswordBox passwordBox = null;
            if (_page.Parser._dicFormFieldControl[annot] == null)
            {

                passwordBox = new PasswordBox();
                SetElementSize(passwordBox, annot);
                InitElementTransform(annot, passwordBox);
                object valueObject = null;
                if (annot.TryGetValue("/V", out valueObject))
                {
                    var imgByte = valueObject as byte[];
                    passwordBox.Password = PdfEncoding.GetString(imgByte);
                }
                _page.Parser._dicFormFieldControl[annot] = passwordBox;
            }
            passwordBox = _page.Parser._dicFormFieldControl[annot] as PasswordBox;
            return passwordBox;
        }
        private bool IsReadOnly(uint Ff)
        {
            return AnnotationHelper.ParseFfCore(Ff, 1);
        }
        private bool IsPasswordBox(uint Ff)
        {
            return AnnotationHelper.ParseFfCore(Ff, 14);
        }
        /// <summary>
        /// Replaces the button's look with a template bound to its Background, BorderBrush and
        /// Content, with mouse-over, pressed and focus states.
        /// </summary>
        private void SetControlButtonTemplate(Button button)
        {
            ControlTemplate controlTemplate = null;

            const string xaml = @"<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' TargetType='Button'>
         <Grid>
                            <VisualStateManager.VisualStateGroups>
                                <VisualStateGroup x:Name='CommonStates'>
                                    <VisualState x:Name='Normal'/>
                                    <VisualState x:Name='MouseOver'>
                                        <Storyboard>
                                            <DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='BackgroundAnimation'/>
                                            <DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='BackgroundGradient'/>
                                            <ColorAnimation Duration='0' To='#F2FFFFFF' Storyboard.TargetProperty='(Rectangle.Fill).(GradientBrush.GradientStops)[1].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
                                            <ColorAnimation Duration='0' To='#CCFFFFFF' Storyboard.TargetProperty='(Rectangle.Fill).(GradientBrush.GradientStops)[2].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
                                            <ColorAnimation Duration='0' To='#7FFFFFFF' Storyboard.TargetProperty='(Rectangle.Fill).(GradientBrush.GradientStops)[3].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
                                        </Storyboard>
                                    </VisualState>
                                    <VisualState x:Name='Pressed'>
                                        <Storyboard>
                                            <ColorAnimation Duration='0' To='#FF6DBDD1' Storyboard.TargetProperty='(Border.Background).(SolidColorBrush.Color)' Storyboard.TargetName='Background'/>
                                            <DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='BackgroundGradient'/>
                                            <DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='BackgroundAnimation'/>
                                            <ColorAnimation Duration='0' To='#D8FFFFFF' Storyboard.TargetProperty='(Rectangle.Fill).(GradientBrush.GradientStops)[0].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
                                            <ColorAnimation Duration='0' To='#C6FFFFFF' Storyboard.TargetProperty='(Rectangle.Fill).(GradientBrush.GradientStops)[1].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
                                            <ColorAnimation Duration='0' To='#8CFFFFFF' Storyboard.TargetProperty='(Rectangle.Fill).(GradientBrush.GradientStops)[2].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
                                            <ColorAnimation Duration='0' To='#3FFFFFFF' Storyboard.TargetProperty='(Rectangle.Fill).(GradientBrush.GradientStops)[3].(GradientStop.Color)' Storyboard.TargetName='BackgroundGradient'/>
                                        </Storyboard>
                                    </VisualState>
                                    <VisualState x:Name='Disabled'>
                                        <Storyboard>
                                            <DoubleAnimation Duration='0' To='.55' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='DisabledVisualElement'/>
                                        </Storyboard>
                                    </VisualState>
                                </VisualStateGroup>
                                <VisualStateGroup x:Name='FocusStates'>
                                    <VisualState x:Name='Focused'>
                                        <Storyboard>
                                            <DoubleAnimation Duration='0' To='1' Storyboard.TargetProperty='Opacity' Storyboard.TargetName='FocusVisualElement'/>
                                        </Storyboard>
                                    </VisualState>
                                    <VisualState x:Name='Unfocused'/>
                                </VisualStateGroup>
                            </VisualStateManager.VisualStateGroups>
                            <Border x:Name='Background' BorderBrush='{TemplateBinding BorderBrush}' BorderThickness='{TemplateBinding BorderThickness}' Background='{TemplateBinding Background}' CornerRadius='3'>
                                <Grid Background='{TemplateBinding Background}' Margin='1'>
                                    <Border x:Name='BackgroundAnimation' Background='#FF448DCA' Opacity='0'/>
                                    <Rectangle x:Name='BackgroundGradient' Opacity='0'>
                                        <Rectangle.Fill>
                                            <LinearGradientBrush EndPoint='.7,1' StartPoint='.7,0'>
                                                <GradientStop Color='#FFFFFFFF' Offset='0'/>
                                                <GradientStop Color='#F9FFFFFF' Offset='0.375'/>
                                                <GradientStop Color='#E5FFFFFF' Offset='0.625'/>
                                                <GradientStop Color='#C6FFFFFF' Offset='1'/>
                                            </LinearGradientBrush>
                                        </Rectangle.Fill>
                                    </Rectangle>
                                </Grid>
                            </Border>
                            <ContentPresenter x:Name='contentPresenter' ContentTemplate='{TemplateBinding ContentTemplate}' Content='{TemplateBinding Content}' HorizontalAlignment='{TemplateBinding HorizontalContentAlignment}' Margin='{TemplateBinding Padding}' VerticalAlignment='{TemplateBinding VerticalContentAlignment}'/>
                            <Rectangle x:Name='DisabledVisualElement' Fill='#FFFFFFFF' IsHitTestVisible='false' Opacity='0' RadiusY='3' RadiusX='3'/>
                            <Rectangle x:Name='FocusVisualElement' IsHitTestVisible='false' Margin='1' Opacity='0' RadiusY='2' RadiusX='2' Stroke='#FF6DBDD1' StrokeThickness='1'/>
                        </Grid>
		</ControlTemplate>";
            controlTemplate = PlatformIndependent.C1LoadXaml<System.Windows.Controls.ControlTemplate>(xaml);
            if (controlTemplate != null)
            {
                button.Template = controlTemplate;
            }
        }
        /// <summary>
        /// The check mark lives in a 12 × 12 box, which AlignAtCenter scales to the widget's size;
        /// its visibility follows the Checked and Unchecked states.
        /// </summary>
        private void SetControlCheckBoxTemplate(CheckBox checkBox)
        {
            ControlTemplate controlTemplate = null;

            const string xaml = @"<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' TargetType='CheckBox'>
        <Grid>
				<VisualStateManager.VisualStateGroups>
					<VisualStateGroup x:Name='CheckStates'>
						<VisualState x:Name='Unchecked'>
							<Storyboard>
								<ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='(UIElement.Visibility)' Storyboard.TargetName='CheckMark'>
									<DiscreteObjectKeyFrame KeyTime='0'>
										<DiscreteObjectKeyFrame.Value>
											<Visibility>Collapsed</Visibility>
										</DiscreteObjectKeyFrame.Value>
									</DiscreteObjectKeyFrame>
								</ObjectAnimationUsingKeyFrames>
							</Storyboard>
						</VisualState>
						<VisualState x:Name='Checked'>
							<Storyboard>
								<ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='(UIElement.Visibility)' Storyboard.TargetName='CheckMark'>
									<DiscreteObjectKeyFrame KeyTime='0'>
										<DiscreteObjectKeyFrame.Value>
											<Visibility>Visible</Visibility>
										</DiscreteObjectKeyFrame.Value>
									</DiscreteObjectKeyFrame>
								</ObjectAnimationUsingKeyFrames>
							</Storyboard>
						</VisualState>
					</VisualStateGroup>
				</VisualStateManager.VisualStateGroups>
				<Grid HorizontalAlignment='Center'  VerticalAlignment='Center' Background='#00000000'>
					<Border x:Name='CheckBackground' BorderBrush='Black'  Opacity='0' Background='{TemplateBinding Background}' HorizontalAlignment='Left' Height='12' IsHitTestVisible='False' VerticalAlignment='Center' Width='12'  />
					<Path x:Name='CheckMark' Data='M0,119 L31,92 L119,185 L267,0 L300,24 L122,250 z' Fill='Black' HorizontalAlignment='Center' Height='12' Width='12' IsHitTestVisible='False' Stretch='Fill' StrokeThickness='1' StrokeLineJoin='Round' Visibility='Collapsed' VerticalAlignment='Center' />
				</Grid>
			</Grid>
		</ControlTemplate>";
            controlTemplate = PlatformIndependent.C1LoadXaml<System.Windows.Controls.ControlTemplate>(xaml);
            if (controlTemplate != null)
            {
                checkBox.Template = controlTemplate;
            }
        }
        /// <summary>
        /// A 12-unit ellipse with an 8-unit dot in the Foreground colour, shown only in the Checked
        /// state.
        /// </summary>
        private void SetControlRadioButtonTemplate(RadioButton radioButton)
        {
            ControlTemplate controlTemplate = null;

            const string xaml = @"<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' TargetType='RadioButton'>
            <Grid>
				<VisualStateManager.VisualStateGroups>
					<VisualStateGroup x:Name='CheckStates'>
						<VisualState x:Name='Checked'>
							<Storyboard>
								<ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='(UIElement.Visibility)' Storyboard.TargetName='CheckMark'>
									<DiscreteObjectKeyFrame KeyTime='0'>
										<DiscreteObjectKeyFrame.Value>
											<Visibility>Visible</Visibility>
										</DiscreteObjectKeyFrame.Value>
									</DiscreteObjectKeyFrame>
								</ObjectAnimationUsingKeyFrames>
							</Storyboard>
						</VisualState>
                        <VisualState x:Name='Unchecked'>
							<Storyboard>
								<ObjectAnimationUsingKeyFrames Storyboard.TargetProperty='(UIElement.Visibility)' Storyboard.TargetName='CheckMark'>
									<DiscreteObjectKeyFrame KeyTime='0'>
										<DiscreteObjectKeyFrame.Value>
											<Visibility>Collapsed</Visibility>
										</DiscreteObjectKeyFrame.Value>
									</DiscreteObjectKeyFrame>
								</ObjectAnimationUsingKeyFrames>
							</Storyboard>
						</VisualState>
					</VisualStateGroup>
				</VisualStateManager.VisualStateGroups>
				<Grid Background='#00000000' HorizontalAlignment='Center' VerticalAlignment='Center'>
					<Ellipse x:Name='EnabledCheckBackground' Fill='{TemplateBinding Background}' HorizontalAlignment='Center' Height='12' IsHitTestVisible='False' VerticalAlignment='Center' Width='12' Stroke='Black' StrokeThickness='1' />
					<Ellipse x:Name='CheckMark'  Fill='{TemplateBinding Foreground}' HorizontalAlignment='Center' Height='8' IsHitTestVisible='False' Visibility='Collapsed' VerticalAlignment='Center' Width='8'/>
				</Grid>
			</Grid>
		</ControlTemplate>";
            controlTemplate = PlatformIndependent.C1LoadXaml<System.Windows.Controls.ControlTemplate>(xaml);
            if (controlTemplate != null)
            {
                radioButton.Template = controlTemplate;
            }
        }
        /// <summary>
        /// Positions 16 and 17 of Ff select the button kind: 17 set means pushbutton, 16 without 17
        /// radio button, neither check box.
        /// </summary>
        private bool IsButton(uint Ff)
        {
            return AnnotationHelper.ParseFfCore(Ff, 17);
        }
        private bool IsRadioButton(uint Ff)
        {
            return AnnotationHelper.ParseFfCore(Ff, 16) && !AnnotationHelper.ParseFfCore(Ff, 17);
        }
        private bool IsCheckBox(uint Ff)
        {
            return !AnnotationHelper.ParseFfCore(Ff, 16) && !AnnotationHelper.ParseFfCore(Ff, 17);
        }
        /// <summary>
        /// Creates a non-focusable button of type T on first use for an annotation, sized to /Rect;
        /// onCreateControl runs before InitElementTransform places it, and the control is then
        /// cached in the parser's dictionary. Every call reapplies z-index 1 and a zero border to
        /// the cached control.
        /// </summary>
        private T ShowFormButton<T>(Dictionary<string, object> annot, Action<Control> onCreateControl = null) where T : ButtonBase, new()
        {
            T button = default(T);
            if (_page.Parser._dicFormFieldControl[annot] == null)
            {
                button = new T();
                button.Focusable = false;
                SetElementSize(button, annot);
                if (onCreateControl != null)
                {
                    onCreateControl(button);
                }
                InitElementTransform(annot, button);
                _page.Parser._dicFormFieldControl[annot] = button;
            }
            button = _page.Parser._dicFormFieldControl[annot] as T;
            Panel.SetZIndex(button, 1);
            button.BorderThickness = new Thickness(0);
            return button;
        }
        private void AlignAtCenter(Control control,double squareSize)
        {
            // Scales the control's current matrix by min(Width, Height) / squareSize. Example: a
            // 24 × 30 widget with squareSize 12 gets factor 2, so the 12-unit check glyph fills
            // the 24-unit side; with 20 for radio buttons the factor is 1.2.
            var m = ((MatrixTransform)(control.RenderTransform)).Matrix;
            double dd = Math.Min(control.Width, control.Height) / squareSize;
            Matrix mt = new Matrix(dd , 0, 0,dd, 0,0);
            Matrix m2 = Util.AppendMatrix(m, mt);
            control.RenderTransform = new MatrixTransform { Matrix = m2 };

        }
        /// <summary>
        /// Width and height of the annotation's rectangle as returned by AnnotationHelper.GetRect.
        /// </summary>
        private Size GetSize(Dictionary<string, object> annot)
        {
            var rect = AnnotationHelper.GetRect(annot);
            return new Size(rect.Width, rect.Height);
        }
        /// <summary>
        /// Tags the element with its annotation, applies the current graphics transforms, adds it
        /// to the current canvas and then adjusts the transform for widgets. Callers size the
        /// element first because the centre origin set in AdjustWidgetTransform is relative to its
        /// size.
        /// </summary>
        private void InitElementTransform(Dictionary<string, object> annot, FrameworkElement element)
        {
            element.Tag = annot;
            _gState.ApplyTransforms(element);
            _gState.Canvas.Children.Add(element);
            AdjustWidgetTransform(element);
        }

        private void AdjustWidgetTransform(FrameworkElement element)
        {
            //设置变换原点位置
            MatrixTransform mt = element.RenderTransform as MatrixTransform;
            // Keeps the translation but divides the horizontal scale by 1.2 and negates and
            // divides the vertical one by 1.2, about the element's centre. Example: M11 = 1 and
            // M22 = 1 become 0.833 and −0.833. Negating M22 counters the Y flip that LoadHeader
            // puts on the page canvas.
            Matrix mat = mt.Matrix;
            element.RenderTransformOrigin = new Point(0.5, 0.5);
            mt.Matrix = new Matrix(mat.M11 /1.2, mat.M12, mat.M21, -mat.M22 / 1.2, mat.OffsetX, mat.OffsetY);
            element.RenderTransform = mt;
        }

        //高亮显示得到矩阵
        private Rect GetInnerRect(Point startPoint, double[] quadPointsGroup)
        {
            // 为高亮显示做准备
            Point[] pLst = new Point[4];
            // Each quad point is made relative to startPoint, the /Rect position from
            // AnnotationHelper.GetRect, and GetPointsRect returns the bounding rectangle of the
            // four points. Example: start (100, 500) and quad point (110, 520) give (10, 20).
            pLst[0] = new Point(quadPointsGroup[0] - startPoint.X, quadPointsGroup[1] - startPoint.Y);
            pLst[1] = new Point(quadPointsGroup[2] - startPoint.X, quadPointsGroup[3] - startPoint.Y);
            pLst[2] = new Point(quadPointsGroup[4] - startPoint.X, quadPointsGroup[5] - startPoint.Y);
            pLst[3] = new Point(quadPointsGroup[6] - startPoint.X, quadPointsGroup[7] - startPoint.Y);
            return _gState.GetPointsRect(pLst.ToList());
        }

        private void AddTextStickyNote(BinaryReader br, Dictionary<string, object> annot)
        {
            // Removes the current canvas clip, then draws the note's appearance into a new nested
            // canvas that becomes the drawing target for the rest of this stream. A TextAnnotation
            // is built on that canvas at the /Rect position and recorded, so AddWidget skips this
            // annotation next time.
            _gState.Canvas.Clip = null;
            Canvas stickyNode = new Canvas();
            _gState.Canvas.Children.Add(stickyNode);
            _gState.Canvas = stickyNode;
            RunLoop(br, TimeSpan.Zero);
            var rect = AnnotationHelper.GetRect(annot);
            Point p = new Point(rect.X, rect.Y);
            TextAnnotation myTextboxw = new TextAnnotation(stickyNode, annot, p, this);
            myTextboxw.CreateStickyNode(stickyNode, true);
            _pageAnnotationDictionary[annot] = myTextboxw;
        }

        private void AddHightlightStickyNote(BinaryReader br, Dictionary<string, object> annot)
        {
            // /QuadPoints is read as strings and handled in groups of eight numbers, four points
            // per group, each giving a half-transparent rectangle coloured by /C. An anchor for
            // the TextAnnotation is picked among the rectangles: the largest OffsetY, with ties
            // going to the smallest OffsetX. The appearance stream itself is not run.
            var quadPoints = annot["/QuadPoints"] as List<object>;

            List<string> newQuadPoints = quadPoints.Cast<string>().ToList();
            Point startPoint = GetStartPoint(annot);
            Rectangle p = null;
            Point zero = new Point();
            for (var j = 0; j < newQuadPoints.Count; j += 8)
            {
                double[] diffPoints = new double[8];
                for (int k = 0; k < 8; k++)
                {
                    diffPoints[k] = double.Parse(newQuadPoints[j + k], System.Globalization.CultureInfo.InvariantCulture);
                }
                var innerRect = GetInnerRect(startPoint, diffPoints);
                p = new Rectangle();
                p.RenderTransform = new MatrixTransform { Matrix = new Matrix(1, 0, 0, 1, innerRect.X, innerRect.Y) };
                p.Width = innerRect.Width;
                p.Height = innerRect.Height;
                object highColor = null;
                if (annot.TryGetValue("/C", out highColor))
                {
                    Color color = GetColorbyCount(highColor as List<object>);
                    p.Fill = new SolidColorBrush(color);
                }
                p.Opacity = 0.5;
                InitElementTransform(annot, p);

                //计算出初始位置，用来画对话框
                Matrix m = ((MatrixTransform)p.RenderTransform).Matrix;
                // The first group seeds the anchor that later groups are compared with.
                if (j == 0)
                {
                    zero = new Point(m.OffsetX, m.OffsetY);
                }
                else if (m.OffsetY > zero.Y)
                {
                    zero = new Point(m.OffsetX, m.OffsetY);
                }
                else if (m.OffsetY == zero.Y && m.OffsetX < zero.X)
                {
                    zero = new Point(m.OffsetX, m.OffsetY);
                }
            }
            TextAnnotation myTextboxw = new TextAnnotation(_gState.Canvas, annot, zero, this);
            _pageAnnotationDictionary[annot] = myTextboxw;
        }

        /// <summary>
        /// Handles Do. Returns quietly when the resources have no /XObject dictionary, in which
        /// case the name operand stays on the stack, or when the stack is empty or the name is not
        /// found. Images are drawn directly; forms run their own content through AddInset.
        /// </summary>
        private void InvokeXObject()
        {
            var xObjectRes = _page.PdfObject.GetResource("/XObject");
            if (xObjectRes == null)
            {
                return;
            }

            if (_stack.Count < 1)
            {
                return;
            }

            PdfObject xObject = null;
            var xObjectName = _stack.Pop() as string;
            object val = null;
            if (xObjectRes.TryGetValue(xObjectName, out val))
            {
                xObject = val as PdfObject;
            }

            if (xObject == null)
            {
                return;
            }

            if (Equals(xObject.GetValue("/Subtype"), "/Image"))
            {
                AddImage(xObject);
            }
            else if (Equals(xObject.GetValue("/Subtype"), "/Form"))
            {
                AddInset(xObject);
            }
        }

        private void AddImage(PdfObject xObject)
        {
            // Both the long and the abbreviated key are accepted, and only the value "true"
            // counts.
            var imageMask = Equals((xObject.GetValue("/ImageMask") ?? xObject.GetValue("/IM")), "true");

            var elem = InitialImageElement(imageMask);

            //// bitmap: read from image object
            var bitmap = xObject.ImageSource;
            // The decoded bitmap is cached on the XObject so repeated Do calls reuse it; when
            // decoding fails the placeholder is used and nothing is cached, so decoding is tried
            // again next time.
            if (bitmap == null)
            {
                bitmap = PdfImageDecoder.GetImage(_page.PdfObject.GetResource("/ColorSpace"), xObject);
                if (bitmap == null)
                {
                    bitmap = PdfImageDecoder.ImageNotAvailable;
                }
                else
                {
                    xObject.ImageSource = bitmap;
                }
            }

            if (elem is Rectangle)
            {
                (elem as Rectangle).OpacityMask = new ImageBrush { ImageSource = bitmap };
            }
            else
            {
                (elem as Image).Source = bitmap;
            }

            //// image mask
            var maskOb = xObject.GetPdfObject("/SMask");
            // An /SMask becomes the element's opacity mask, replacing the stencil mask an image
            // mask already has.
            if (maskOb != null)
            {
                var mask = GetBitmapImageMask(maskOb);
                if (mask != null)
                {
                    elem.OpacityMask = new ImageBrush { ImageSource = mask };
                }
            }
        }

        /// <summary>
        /// An image mask becomes a rectangle painted with the current fill, so the bitmap acts as a
        /// stencil; other images become a stretched Image. Both are laid out as a 1 × 1 square, the
        /// unit square that PDF maps images into through the current matrix.
        /// </summary>
        private FrameworkElement InitialImageElement(bool isImageMask)
        {
            FrameworkElement e;
            if (isImageMask)
            {
                e = new Rectangle() { Fill = _gState.Fill };
            }
            else
            {
                e = new Image() { Stretch = Stretch.Fill };
            }

            e.HorizontalAlignment = HorizontalAlignment.Left;
            e.VerticalAlignment = VerticalAlignment.Top;
            e.Width = e.Height = 1;

            // Flips the image inside the unit square: the bitmap's top row at y = 0 lands at y =
            // 1, the top of the PDF unit square, so the image shows upright on the Y-flipped page.
            var m = new Matrix(1, 0, 0, -1, 0, 1);
            e.RenderTransform = new MatrixTransform() { Matrix = m };
            _gState.ApplyTransforms(e);
            _gState.Canvas.Children.Add(e);
            return e;
        }

        /// <summary>
        /// Same layout as InitialImageElement, but the source is set here and the element is not
        /// added to the canvas; the caller must add it.
        /// </summary>
        private FrameworkElement CreateImageElement(ImageSource src, bool isImageMask)
        {
            FrameworkElement e;
            if (isImageMask)
            {
                e = new Rectangle() { OpacityMask = new ImageBrush { ImageSource = src }, Fill = _gState.Fill };
            }
            else
            {
                e = new Image() { Stretch = Stretch.Fill, Source = src };
            }
            e.HorizontalAlignment = HorizontalAlignment.Left;
            e.VerticalAlignment = VerticalAlignment.Top;
            e.Width = e.Height = 1;
            var m = new Matrix(1, 0, 0, -1, 0, 1);

            e.RenderTransform = new MatrixTransform { Matrix = m };
            _gState.ApplyTransforms(e);
            return e;
        }

        private int PopInt()
        {
            var val = _stack.Pop();
            // Boxed ints are used directly; any other token is parsed as an integer from its text.
            return val is int ? (int)val : int.Parse(val.ToString());
        }

        private double PopDouble()
        {
            var val = _stack.Pop();
            return Util.ParseDouble(val);
        }

        /// <summary>
        /// The value is popped even when it does not parse, so a failed colour read still consumes
        /// that operand; an empty stack returns false with d = 0.
        /// </summary>
        private bool TryPopDouble(out double d)
        {
            d = 0;
            if (_stack.Count <= 0)
            {
                return false;
            }
            if (Util.TryParseDouble(_stack.Pop(), out d))
            {
                return true;
            }
            return false;
        }

        private Point PopPoint()
        {
            // YOffset
            var y = _page.YOffset + PopDouble();

            // XOffset
            var x = _page.XOffset + PopDouble();

            // y is on top of the stack and popped first; every path point is shifted by the page's
            // XOffset and YOffset.
            return new Point(x, y);
        }

        /// <summary>
        /// Operands a b c d e f are popped in reverse order; only the translation part receives the
        /// page offsets.
        /// </summary>
        private Matrix PopMatrix()
        {
            var f = PopDouble();
            var e = PopDouble();
            var d = PopDouble();
            var c = PopDouble();
            var b = PopDouble();
            var a = PopDouble();

            #region import Offset
            return new Matrix
            {
                M11 = a,
                M12 = b,
                M21 = c,
                M22 = d,
                OffsetX = _page.XOffset + e,
                OffsetY = _page.YOffset + f,
            };
            #endregion
        }

        private ImageSource GetBitmapImageMask(PdfObject maskObject)
        {
            // Only masks whose /Subtype is /Image are decoded; anything else yields null and no
            // opacity mask is set.
            if (maskObject != null && Equals(maskObject.GetValue("/Subtype"), "/Image"))
            {
                var image = PdfImageDecoder.GetImageMask(maskObject);
                if (image != null)
                {
                    return image;
                }
            }

            return null;
        }
    }
}
