/*
 * Each frame compares the battle's timeline with a cached copy, first by count and then entry by
 * entry in order. On any difference it refreshes the cache and rebuilds its children. A rebuild
 * destroys all existing child objects and creates one prefab instance per entity. Each instance
 * gets the event manager and its entity. A null timeline clears the cache and rebuilds an empty
 * view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class TimelineManager : MonoBehaviour
{
	public LoginEventManager gameEventManager;

	public GameObject timelineEntryPrefab;

	private List<ModelEntity> currentlyDisplayedTimeline = new List<ModelEntity>();

	void Update()
	{
		if (gameEventManager != null)
		{
			ModelBattle battleModel = gameEventManager.getBattleData();
			if (battleModel != null)
			{
				List<ModelEntity> timeline = battleModel.getTimeline();
				if (timeline != null)
				{
					bool needUpdate = timeline.Count != currentlyDisplayedTimeline.Count;
					bool needItemsUpdate = false;
					if (!needUpdate)
					{
						// check items
						for (int i = 0; i < timeline.Count; i++)
						{
							ModelEntity current = timeline[i];
							ModelEntity inDisplayed = currentlyDisplayedTimeline[i];
							// Uses ModelEntity's != operator, which compares references unless
							// that type overloads it.
							if (current != inDisplayed)
							{
								needItemsUpdate = true;
								break; 
							}
						}
					}

					if (needUpdate || needItemsUpdate)
					{
						currentlyDisplayedTimeline.Clear();
						currentlyDisplayedTimeline.AddRange(timeline);

						updateView();
					}
					
				}
				else
				{
					// This runs every frame while the timeline stays null.
					currentlyDisplayedTimeline.Clear();
					updateView();
				}
			}
		}
	}

	private void updateView()
	{
		List<GameObject> childrenGameObject = new List<GameObject> (); 
		// Children are gathered before destroying, so the transform is not changed while it is
		// being enumerated.
		foreach (Transform child in transform) childrenGameObject.Add(child.gameObject);
		childrenGameObject.ForEach(x => Destroy(x));
		childrenGameObject.Clear();

		foreach (ModelEntity entity in currentlyDisplayedTimeline)
		{

			GameObject instancied = Instantiate(timelineEntryPrefab, transform);
			TimelineHeroEntryManager timeManager = instancied.GetComponent<TimelineHeroEntryManager>();
			timeManager.gameEventManager = gameEventManager;
			timeManager.representedEntity = entity;
		}
		
	}
}
