using System.Collections;
using UnityEngine;

public partial class ddCharacter : MonoBehaviour
{
	/// <summary>
	/// Shows the one overhead indicator (a child of myUiRoot) that fits the character: "lock" while
	/// locked, "busy" while a task runs, "collect" once it has finished, "exclamation" for a quest to
	/// accept, "newTask" for a task that became doable since the task menu was last opened. While a task runs this keeps going until its finish
	/// time, then marks the task finished and raises ParkSceneScript.OnTaskFinished.
	/// </summary>
	IEnumerator RefreshUI_CR()
	{
		if( running_RefreshUI_CR )
			yield break;
		running_RefreshUI_CR = true;

		TaskData task = GetCurrentTask();
		while( task != null && task.inProgress && InternetChecker.dateTimeNow < task.finishTime.time )
		{
			if( state != ddCharState.DoingTask || taskFinishTime != task.finishTime )
			{
				SetState( ddCharState.DoingTask );
				taskFinishTime = task.finishTime;
				taskTotalSeconds = (float)( task.finishTime.time - task.timeStarted ).TotalSeconds;
				ShowIndicator( "busy" );
				busyTr = indicatorIconActive ? indicatorIconActive.gameObject : null;
				if( busyTr )
				{
					TimerBarScript timerBar = busyTr.GetComponentInChildren<TimerBarScript>();
					if( timerBar )
						timerBar.SetupTimer( taskFinishTime, taskTotalSeconds );
				}
				if( CharIcon )
					CharIcon.color = Color.grey;
				if( CharBackground )
					CharBackground.color = Color.grey;
			}
			yield return null;
			task = GetCurrentTask();
		}

		busyTr = null;
		taskFinishTime = null;

		if( task != null && task.inProgress )
		{
			task.inProgress = false;
			MainControlScript.Save();
			if( MainControlScript.parkSceneController.OnTaskFinished != null )
				MainControlScript.parkSceneController.OnTaskFinished( task );
		}

		if( task == null )
			SetState( ddCharState.Idle );

		// A task the player could not do before and can do now counts as new.
		foreach( SerializableSortedStrings.SerializableStringEntry entry in canDoTaskTracker.Items )
		{
			bool canDo = TasksMenuScript.CanPlayerDoTask( GenericEditor.GetItem( entry.Key ), false, null );
			if( canDo && entry._baseValue != true.ToString() )
				newTaskIndicatorTracker[ entry.Key ] = true.ToString();
			entry._baseValue = canDo.ToString();
		}

		if( !unlocked )
			ShowIndicator( "lock" );
		else if( task != null )
			ShowIndicator( "collect" );
		else if( QuestManager.GetAvailableQuest( data.ID ) != null )
			ShowIndicator( "exclamation" );
		else if( newTaskIndicatorTracker.Items.Exists( entry => entry._baseValue == true.ToString() ) )
			ShowIndicator( "newTask" );
		else
			ShowIndicator( null );

		running_RefreshUI_CR = false;
	}

	void ShowIndicator( string indicator )
	{
		indicatorIconActive = null;
		foreach( Transform child in myUiRoot )
		{
			bool show = child.name == indicator;
			child.SetActive( show );
			if( show )
				indicatorIconActive = child;
		}
	}
}
