/*
 * An instant action that, when updated, hands the stored list of ints to the battle data as its
 * new timeline.
 */
using System.Collections.Generic;

public class UpdateTimelineAction : NoDurationAction
{
    private LoginEventManager gameEventManager;
    private List<int> timeline;
    public UpdateTimelineAction(LoginEventManager gameEventManager, List<int> timeline)
    {
        this.gameEventManager = gameEventManager;
        this.timeline = timeline;
    }
    public override void update()
    {
        gameEventManager.getBattleData().setTimeline(timeline);
    }
}
