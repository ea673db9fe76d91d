/*
 * Ties an owning triangle to a row, column and span, given once in the constructor and kept in
 * public fields.
 */
using System;
using System.Windows.Forms;
internal sealed class SlotAssignment : ConnectionBase
{
    public Triangle2 Owner;
    public int Row;
    public int Column;
    public int Span;
    public SlotAssignment(Triangle2 owner, int row, int column, int span) : base()
    {
        Row = row;
        Column = column;
        Span = span;
        Owner = owner;
    }
}
