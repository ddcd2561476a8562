/*
 * A set of CellAttribute flags held by a cell for its chip (ChipAttributes) and for its tile
 * (TileAttributes).
 */
using System.Collections.Generic;

public class CellAttributes
{
    private HashSet<CellAttribute> _attrs = new HashSet<CellAttribute>();

    public void AddAttr(CellAttribute attr)
    {
        _attrs.Add(attr);
    }

    public void RemAttr(CellAttribute attr)
    {
        _attrs.Remove(attr);
    }

    public bool ContainsAttr(CellAttribute attr)
    {
        return _attrs.Contains(attr);
    }

    public void Clear()
    {
        _attrs.Clear();
    }

    /// <summary>
    /// Moves every flag to another set, leaving this one empty (used when a chip changes cells).
    /// </summary>
    public void MoveTo(CellAttributes other)
    {
        other._attrs.Clear();
        foreach (var a in _attrs)
            other._attrs.Add(a);
        _attrs.Clear();
    }

    public void SwapWith(CellAttributes other)
    {
        HashSet<CellAttribute> t = _attrs;
        _attrs = other._attrs;
        other._attrs = t;
    }
}
