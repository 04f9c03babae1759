/// <summary>
/// Told by PlayerContext when the selected spell or the hovered cell changes.
/// </summary>
public interface IPlayerContextEventListener
{
    void onSelectedSpellChanged(int newSpellIndex);
    void onHoveredCellChanged(int x, int y, bool isHovered);
}
