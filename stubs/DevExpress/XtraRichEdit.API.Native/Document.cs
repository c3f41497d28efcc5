// Stand-in for the DevExpress rich-edit document API (DevExpress.XtraRichEdit.API.Native: SubDocument,
// Document, DocumentPosition, DocumentRange, CharacterProperties, ParagraphProperties, Section, Hyperlink,
// images and fields). It works over a WPF FlowDocument: the text is the paragraphs' text joined by "\r"
// (one position per paragraph mark), and positions are offsets in that text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using DevExpress.Xpf.RichEdit;
using WpfHyperlink = System.Windows.Documents.Hyperlink;

namespace DevExpress.XtraRichEdit.API.Native
{
    public class DocumentPosition
    {
        readonly int offset;
        internal DocumentPosition(int offset) { this.offset = offset; }
        public int ToInt() { return offset; }
    }

    public class DocumentRange
    {
        internal DocumentRange(int start, int end) { Start = new DocumentPosition(start); End = new DocumentPosition(end); }
        public DocumentPosition Start { get; }
        public DocumentPosition End { get; }
    }

    /// <summary>The character formatting to put on a range: only the values set are applied.</summary>
    public class CharacterProperties
    {
        internal CharacterProperties(DocumentRange range) { Range = range; }
        internal DocumentRange Range { get; }
        public System.Drawing.Color? BackColor { get; set; }
        public System.Drawing.Color? ForeColor { get; set; }
        public string FontName { get; set; }
        /// <summary>In points.</summary>
        public float? FontSize { get; set; }
    }

    public enum ParagraphAlignment { Left, Right, Center, Justify }

    public enum ParagraphLineSpacing { Single, Sesquialteral, Double, Multiple }

    /// <summary>The paragraph formatting that every paragraph without its own takes.</summary>
    public class ParagraphProperties
    {
        readonly SubDocument owner;
        ParagraphAlignment alignment;
        ParagraphLineSpacing lineSpacingType;
        float multiplier = 1;
        internal ParagraphProperties(SubDocument owner) { this.owner = owner; }

        public ParagraphAlignment Alignment
        {
            get { return alignment; }
            set
            {
                alignment = value;
                owner.Flow.TextAlignment = value == ParagraphAlignment.Center ? TextAlignment.Center
                    : value == ParagraphAlignment.Right ? TextAlignment.Right
                    : value == ParagraphAlignment.Justify ? TextAlignment.Justify : TextAlignment.Left;
            }
        }

        public ParagraphLineSpacing LineSpacingType { get { return lineSpacingType; } set { lineSpacingType = value; Apply(); } }

        public float LineSpacingMultiplier { get { return multiplier; } set { multiplier = value; Apply(); } }

        /// <summary>Line height = multiplier x 1.2 x the largest font in the document; single spacing is WPF's own.</summary>
        internal void Apply()
        {
            float m = lineSpacingType == ParagraphLineSpacing.Multiple ? multiplier
                : lineSpacingType == ParagraphLineSpacing.Double ? 2 : lineSpacingType == ParagraphLineSpacing.Sesquialteral ? 1.5f : 1;
            FlowDocument flow = owner.Flow;
            double size = flow.FontSize;
            foreach (Run r in SubDocument.Paragraphs(flow.Blocks).OfType<Paragraph>().SelectMany(p => SubDocument.Runs(p.Inlines)))
                size = Math.Max(size, r.FontSize);
            flow.LineStackingStrategy = LineStackingStrategy.MaxHeight;
            flow.LineHeight = m <= 1 ? double.NaN : m * 1.2 * size;
        }
    }

    public class Hyperlink
    {
        internal Hyperlink(WpfHyperlink element) { Element = element; }
        internal WpfHyperlink Element { get; }
    }

    /// <summary>An image in the text (it takes no position of its own).</summary>
    public class DocumentImage
    {
        internal DocumentImage(DocumentRange range) { Range = range; }
        public DocumentRange Range { get; }
    }

    public class Field
    {
    }

    /// <summary>The stand-in lays out no pages, so page fields have no result to show or compute.</summary>
    public class FieldCollection
    {
        public Field Create(DocumentPosition start, string code) => new Field();

        public void Update() { }
    }

    public class Section
    {
        readonly SubDocument footer = new SubDocument(new FlowDocument(new Paragraph()));
        public SubDocument BeginUpdateFooter() { return footer; }
        public void EndUpdateFooter(SubDocument footer) { }
    }

    /// <summary>A text part of a document (the main text, or a footer).</summary>
    public class SubDocument
    {
        readonly FlowDocument flow;
        internal SubDocument(FlowDocument flow) { this.flow = flow; Fields = new FieldCollection(); }

        internal virtual FlowDocument Flow { get { return flow; } }

        public FieldCollection Fields { get; }

        /// <summary>The text blocks in order: paragraphs and image blocks, inside sections, lists and tables.</summary>
        internal static IEnumerable<Block> Paragraphs(BlockCollection blocks)
        {
            foreach (Block b in blocks)
            {
                IEnumerable<Block> inner = b is System.Windows.Documents.Section s ? Paragraphs(s.Blocks)
                    : b is List l ? l.ListItems.SelectMany(li => Paragraphs(li.Blocks))
                    : b is Table t ? t.RowGroups.SelectMany(g => g.Rows).SelectMany(r => r.Cells).SelectMany(c => Paragraphs(c.Blocks))
                    : new[] { b };
                foreach (Block x in inner) yield return x;
            }
        }

        internal static IEnumerable<Run> Runs(InlineCollection inlines)
        {
            foreach (Inline i in inlines)
                if (i is Run r) yield return r;
                else if (i is Span s) foreach (Run x in Runs(s.Inlines)) yield return x;
        }

        /// <summary>One piece of text: a run's characters, a line break (one position) or an image (none).</summary>
        class Piece { public TextElement Element; public int Start; public int Length; }

        class Para { public Block Block; public int Start; public int Length; public List<Piece> Pieces = new List<Piece>(); }

        List<Para> Map(StringBuilder text = null)
        {
            var paras = new List<Para>();
            int pos = 0;
            foreach (Block b in Paragraphs(Flow.Blocks))
            {
                if (paras.Count > 0) { pos++; text?.Append('\r'); }
                var para = new Para { Block = b, Start = pos };
                if (b is Paragraph p) AddPieces(p.Inlines, para, ref pos, text);
                para.Length = pos - para.Start;
                paras.Add(para);
            }
            return paras;
        }

        static void AddPieces(InlineCollection inlines, Para para, ref int pos, StringBuilder text)
        {
            foreach (Inline i in inlines)
            {
                if (i is Span s) { AddPieces(s.Inlines, para, ref pos, text); continue; }
                int length = i is Run r ? r.Text.Length : i is LineBreak ? 1 : 0;
                para.Pieces.Add(new Piece { Element = i, Start = pos, Length = length });
                if (i is Run run) text?.Append(run.Text);
                else if (length == 1) text?.Append('\r');
                pos += length;
            }
        }

        internal TextPointer PointerAt(int offset)
        {
            List<Para> paras = Map();
            if (paras.Count == 0) return Flow.ContentStart;
            Para para = paras.LastOrDefault(p => p.Start <= offset) ?? paras[0];
            foreach (Piece piece in para.Pieces)
            {
                if (piece.Element is Run run && offset <= piece.Start + piece.Length)
                    return run.ContentStart.GetPositionAtOffset(Math.Max(0, offset - piece.Start));
                if (piece.Length == 1 && offset <= piece.Start) return piece.Element.ElementStart;
            }
            return para.Block is Paragraph ? para.Block.ContentEnd : para.Block.ContentStart;
        }

        internal int OffsetOf(TextPointer pointer)
        {
            List<Para> paras = Map();
            foreach (Para para in paras)
            {
                if (pointer.CompareTo(para.Block.ContentStart) <= 0) return para.Start;
                if (pointer.CompareTo(para.Block.ContentEnd) > 0) continue;
                foreach (Piece piece in para.Pieces)
                {
                    if (pointer.CompareTo(piece.Element.ContentStart) <= 0) return piece.Start;
                    if (piece.Element is Run && pointer.CompareTo(piece.Element.ContentEnd) <= 0)
                        return piece.Start + piece.Element.ContentStart.GetOffsetToPosition(pointer);
                }
                return para.Start + para.Length;
            }
            return paras.Count == 0 ? 0 : paras.Last().Start + paras.Last().Length;
        }

        internal TextRange TextRangeOf(DocumentRange range)
        {
            return new TextRange(PointerAt(range.Start.ToInt()), PointerAt(range.End.ToInt()));
        }

        public virtual string Text
        {
            get { var sb = new StringBuilder(); Map(sb); return sb.ToString(); }
            set
            {
                Flow.Blocks.Clear();
                foreach (string line in (value ?? "").Replace("\r\n", "\r").Replace('\n', '\r').Split('\r'))
                    Flow.Blocks.Add(new Paragraph(new Run(line)) { Margin = new Thickness(0) });
            }
        }

        int Length { get { List<Para> paras = Map(); return paras.Count == 0 ? 0 : paras.Last().Start + paras.Last().Length; } }

        public DocumentRange Range { get { return new DocumentRange(0, Length); } }

        public DocumentPosition CreatePosition(int offset) { return new DocumentPosition(Math.Max(0, Math.Min(offset, Length))); }

        public DocumentRange CreateRange(int start, int length)
        {
            int total = Length;
            start = Math.Max(0, Math.Min(start, total));
            return new DocumentRange(start, Math.Max(start, Math.Min(start + length, total)));
        }

        public DocumentRange CreateRange(DocumentPosition start, int length) { return CreateRange(start.ToInt(), length); }

        public string GetText(DocumentRange range)
        {
            string text = Text;
            int start = Math.Min(range.Start.ToInt(), text.Length);
            return text.Substring(start, Math.Max(0, Math.Min(range.End.ToInt(), text.Length) - start));
        }

        /// <summary>Inserts text at a position; "\r" or "\n" in it starts a new paragraph.</summary>
        public DocumentRange InsertText(DocumentPosition position, string text)
        {
            // A pointer looking forward stays after the text put in at it.
            TextPointer p = PointerAt(position.ToInt()).GetPositionAtOffset(0, LogicalDirection.Forward);
            string[] lines = text.Replace("\r\n", "\r").Replace('\n', '\r').Split('\r');
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0) p = p.InsertParagraphBreak().GetPositionAtOffset(0, LogicalDirection.Forward);
                p.InsertTextInRun(lines[i]);
            }
            return CreateRange(position, text.Replace("\r\n", "\r").Length);
        }

        public void Delete(DocumentRange range) { TextRangeOf(range).Text = ""; }

        public DocumentRange Replace(DocumentRange range, string text)
        {
            Delete(range);
            return InsertText(range.Start, text);
        }

        public CharacterProperties BeginUpdateCharacters(DocumentRange range) { return new CharacterProperties(range); }

        public void EndUpdateCharacters(CharacterProperties properties)
        {
            TextRange r = TextRangeOf(properties.Range);
            if (properties.BackColor.HasValue) r.ApplyPropertyValue(TextElement.BackgroundProperty, Brush(properties.BackColor.Value));
            if (properties.ForeColor.HasValue) r.ApplyPropertyValue(TextElement.ForegroundProperty, Brush(properties.ForeColor.Value));
            if (properties.FontName != null) r.ApplyPropertyValue(TextElement.FontFamilyProperty, new FontFamily(properties.FontName));
            if (properties.FontSize.HasValue) r.ApplyPropertyValue(TextElement.FontSizeProperty, properties.FontSize.Value * 96.0 / 72.0);
            if (properties.FontSize.HasValue) DefaultParagraphProperties.Apply();
        }

        static Brush Brush(System.Drawing.Color c)
        {
            var b = new SolidColorBrush(Color.FromArgb(c.A, c.R, c.G, c.B));
            b.Freeze();
            return b;
        }

        ParagraphProperties paragraphProperties;
        public ParagraphProperties DefaultParagraphProperties
        {
            get { return paragraphProperties ?? (paragraphProperties = new ParagraphProperties(this)); }
        }
    }

    /// <summary>The main document of a RichEditControl: the text it shows, with selection, caret and clipboard.</summary>
    public class Document : SubDocument
    {
        readonly RichEditControl control;
        internal Document(RichEditControl control) : base(null) { this.control = control; }

        internal override FlowDocument Flow { get { return control.Box.Document; } }

        public override string Text
        {
            get { return base.Text; }
            set { control.ReplaceText(() => base.Text = value); }
        }

        public DocumentRange Selection
        {
            get { return new DocumentRange(OffsetOf(control.Box.Selection.Start), OffsetOf(control.Box.Selection.End)); }
            set { control.Box.Selection.Select(PointerAt(value.Start.ToInt()), PointerAt(value.End.ToInt())); }
        }

        public DocumentPosition CaretPosition
        {
            get { return new DocumentPosition(OffsetOf(control.Box.CaretPosition)); }
            set { control.Box.CaretPosition = PointerAt(value.ToInt()); }
        }

        public void BeginUpdate() { control.Box.BeginChange(); }
        public void EndUpdate() { control.Box.EndChange(); }

        public void Copy() { control.Box.Copy(); }
        public void Cut() { control.Box.Cut(); }
        public void Paste() { control.Box.Paste(); }

        public List<Section> Sections { get { return control.Sections; } }

        public List<Hyperlink> Hyperlinks
        {
            get
            {
                return Paragraphs(Flow.Blocks).OfType<Paragraph>().SelectMany(p => Links(p.Inlines)).Select(h => new Hyperlink(h)).ToList();
            }
        }

        static IEnumerable<WpfHyperlink> Links(InlineCollection inlines)
        {
            foreach (Span s in inlines.OfType<Span>())
            {
                if (s is WpfHyperlink h) yield return h;
                foreach (WpfHyperlink x in Links(s.Inlines)) yield return x;
            }
        }

        /// <summary>Takes the link away and keeps its text where it was.</summary>
        public void RemoveHyperlink(Hyperlink hyperlink)
        {
            WpfHyperlink h = hyperlink.Element;
            InlineCollection parent = h.SiblingInlines;
            if (parent == null) return;
            foreach (Inline i in h.Inlines.ToList())
            {
                h.Inlines.Remove(i);
                parent.InsertBefore(h, i);
            }
            parent.Remove(h);
        }

        public List<DocumentImage> Images
        {
            get
            {
                var images = new List<DocumentImage>();
                foreach (Block b in Paragraphs(Flow.Blocks))
                {
                    IEnumerable<TextElement> found = b is BlockUIContainer ? new TextElement[] { b }
                        : b is Paragraph p ? Containers(p.Inlines) : Enumerable.Empty<TextElement>();
                    foreach (TextElement e in found)
                    {
                        int at = OffsetOf(e.ElementStart);
                        images.Add(new DocumentImage(new DocumentRange(at, at)));
                    }
                }
                return images;
            }
        }

        static IEnumerable<TextElement> Containers(InlineCollection inlines)
        {
            foreach (Inline i in inlines)
                if (i is InlineUIContainer) yield return i;
                else if (i is Span s) foreach (TextElement x in Containers(s.Inlines)) yield return x;
        }

        /// <summary>Turns the bulleted and numbered lists that start in the range into plain paragraphs.</summary>
        public void RemoveNumberingFromParagraphs(DocumentRange range)
        {
            var lists = new List<List>();
            Collect(Flow.Blocks, lists);
            foreach (List list in lists)
            {
                int at = OffsetOf(list.ContentStart);
                if (at < range.Start.ToInt() || at > range.End.ToInt() || list.SiblingBlocks == null) continue;
                foreach (ListItem item in list.ListItems.ToList())
                    foreach (Block b in item.Blocks.ToList())
                    {
                        item.Blocks.Remove(b);
                        list.SiblingBlocks.InsertBefore(list, b);
                    }
                list.SiblingBlocks.Remove(list);
            }
        }

        static void Collect(BlockCollection blocks, List<List> lists)
        {
            foreach (Block b in blocks)
            {
                if (b is List l) { lists.Add(l); foreach (ListItem li in l.ListItems) Collect(li.Blocks, lists); }
                else if (b is System.Windows.Documents.Section s) Collect(s.Blocks, lists);
                else if (b is Table t)
                    foreach (TableCell c in t.RowGroups.SelectMany(g => g.Rows).SelectMany(r => r.Cells)) Collect(c.Blocks, lists);
            }
        }
    }
}
