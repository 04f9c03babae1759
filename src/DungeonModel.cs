/*
 * Holds one serializable dungeon record whose stored name and description act as keys that the
 * Name and Description getters pass to LangLoader for text lookup; copy duplicates every field
 * from another instance.
 */
using System;
using UnityEngine;


[System.Serializable]
public class DungeonModel {
	
	public int id;
	[SerializeField]
	public string name;
	public int lvl;
	public string image;
	[SerializeField]
	public string description;
	
	/// <summary>
	/// Reading returns the LangLoader lookup of the stored key, while writing stores the given
	/// string unchanged.
	/// </summary>
	public string Name {
		get {return LangLoader.getInstance().getValue(name); }
		set { this.name = value; }
	}
	
	public string Description {
		get {return LangLoader.getInstance().getValue(description); }
		set { this.description = value; }
	}

	public DungeonModel(){}
	public DungeonModel(DungeonModel toCopy){copy(toCopy);}
	
	/* − http://docs.unity3d.com/ScriptReference/Serializable.html
	 *  - http://stackoverflow.com/questions/1010558/copy-constructor-versus-clone-in-java
	 *  - http://stackoverflow.com/questions/11404988/redundant-copying-of-fields-in-copy-constructor-vs-clone
	*/
	public void copy(DungeonModel model){
		this.id = model.id; 
		this.name = model.name;
		this.lvl = model.lvl;
		this.image = model.image;
		// Passes the raw description field, not the looked-up text, so the copy keeps the same
		// key.
		this.Description = model.description;
	}
}
