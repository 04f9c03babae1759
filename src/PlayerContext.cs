/*
 * Holds the selected spell and hovered cell, and notifies listeners synchronously, in the order
 * added, when either changes. Listeners must not add or remove listeners during a notification.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class PlayerContext
{	
	private List<IPlayerContextEventListener> listeners = new List<IPlayerContextEventListener>();
	
	/// <summary>
	/// -1 until a spell is set; setting the current value again notifies nobody.
	/// </summary>
	private int selectedSpellIndex = -1;
	
	private int hoveredX;
	private int hoveredY;
	private bool isHoveringCell;
	
	public void addPlayerContextEventListener(IPlayerContextEventListener listener)
	{
		listeners.Add(listener);
	}

	public void removePlayerContextEventListener(IPlayerContextEventListener listener)
	{
		listeners.Remove(listener);
	}

	public void setSelectedSpell(int spellIndex)
	{
		if (selectedSpellIndex != spellIndex)
		{
			selectedSpellIndex = spellIndex;
			foreach (IPlayerContextEventListener listener in listeners)
			{
				listener.onSelectedSpellChanged(selectedSpellIndex);
			}
		}
	}

	public int getSelectedSpell()
	{
		return selectedSpellIndex;
	}

	public void setHoveredCell(int x, int y, bool isHoveringCell)
	{
		bool hasChanged = false;
		// Fields start at (0, 0, false), so a first call with those values notifies nobody; any
		// other difference notifies with the new values.
		if (hoveredX != x || hoveredY != y || this.isHoveringCell != isHoveringCell)
		{
			hasChanged = true;
		}

		hoveredX = x;
		hoveredY = y;
		this.isHoveringCell = isHoveringCell;
		if (hasChanged)
		{
			foreach (IPlayerContextEventListener listener in listeners)
			{
				listener.onHoveredCellChanged(x, y, isHoveringCell);
			}
		}
	}

	public int getHoveredCellX()
	{
		return hoveredX;
	}

	public int getHoveredCellY()
	{
		return hoveredY;
	}

	public bool getIsHoveringCell()
	{
		return isHoveringCell;
	}
}
