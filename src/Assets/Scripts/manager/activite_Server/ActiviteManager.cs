/*
 * Keeps one shared, ordered list of skip-hint responses from the server and pushes every change to
 * registered IActiviteUpdater listeners. The Response setter is the entry point: Type 2 removes a
 * hint by Id, any other type replaces a hint with the same Id or inserts a new one ordered by
 * Level. GetLastSkipHintItem reads the front hint, counting down its Time by elapsed time and
 * dropping hints that reach zero.
 */
using System;
using System.Collections.Generic;
using com.think.manager;
using com.think.messages;

namespace com.think.manager.activite_Server
{
	/// <summary>
	/// Pairs a response with the time its Time countdown was last brought up to date.
	/// </summary>
	public class SkipHintItem{
		public SkipHintItem(){
		}
		public SkipHintResponse Response{ get; set;}
		public float ActiviteTime{ get; set;}
	}

	public class ActiviteManager
	{
		private ActiviteManager()
		{
		}

		public static readonly ActiviteManager instance = new ActiviteManager();
		private List<IActiviteUpdater> updaters = new List<IActiviteUpdater>();
		private List<SkipHintItem> skipHintItems = new List<SkipHintItem>();

		public void regist(IActiviteUpdater _updater,bool getValueNow)
		{
			if (!updaters.Contains(_updater))
			{
				updaters.Add(_updater);
				// With getValueNow, a new listener gets an Add call for every stored hint, front
				// to back.
				if (getValueNow)
				{
					foreach(SkipHintItem it in skipHintItems){
						_updater.UpdateActiviteUpdate (it, ActiviteType.Add);
					}
				}
			}
		}

		public SkipHintItem GetLastSkipHintItem(){
			if (skipHintItems.Count > 0) {
				SkipHintItem sh = skipHintItems[0];
				// Time is reduced by the elapsed time since ActiviteTime: Time 30, ActiviteTime
				// 100, now 110 gives Time 20 and ActiviteTime 110. A hint at zero or below is
				// removed and the next one is checked recursively.
				if (sh.Response.Time > 0) {
					sh.Response.Time -=(int)(Utils.getCurrentTime() - sh.ActiviteTime);
					sh.ActiviteTime += (int)(Utils.getCurrentTime() - sh.ActiviteTime);
					if (sh.Response.Time > 0) {
						return sh;
					}else{
						skipHintItems.RemoveAt(0);
						return GetLastSkipHintItem ();
					}
				}else{
					// A hint whose Time is already zero or less is returned as is and never
					// expires here.
					return skipHintItems[0];
				}
			}
			return null;
		}

		public void unregist(IActiviteUpdater _updater)
		{
			if (updaters.Contains(_updater))
			{
				updaters.Remove (_updater);
			}
		}

		/// <summary>
		/// Removes the first hint with that Id, then sends the new front hint, if any, to every
		/// listener as Add.
		/// </summary>
		public void RemoveSkipHintItem(int id){
			foreach(SkipHintItem sh in skipHintItems){
				if(sh.Response.Id == id){
					skipHintItems.Remove(sh);
					break;
				}
			}
			SkipHintItem re = GetLastSkipHintItem ();
			if(re != null){
				foreach (IActiviteUpdater it in updaters)  {
					it.UpdateActiviteUpdate(re, ActiviteType.Add);
				}
			}
		}

		public void clear()
		{
			skipHintItems.Clear ();
		}

		public SkipHintResponse Response{
			set {
				// Listeners get Del before the hint leaves the list; an unknown Id does nothing.
				if(value.Type == 2){
					foreach(SkipHintItem sh in skipHintItems){
						if (sh.Response.Id == value.Id) {
							foreach (IActiviteUpdater it in updaters) {
								it.UpdateActiviteUpdate(sh, ActiviteType.Del);
							}
							skipHintItems.Remove(sh);
							break;
						}
					}
				}else{
					SkipHintResponse response = value;
					// A known Id replaces the response, restarts its countdown and notifies as Add
					// without changing its place.
					for(int i = 0;i<skipHintItems.Count;i++){
						if(response.Id == skipHintItems[i].Response.Id){
							skipHintItems[i].Response = response;
							skipHintItems[i].ActiviteTime = Utils.getCurrentTime();
							foreach (IActiviteUpdater it in updaters) {
								it.UpdateActiviteUpdate(skipHintItems[i], ActiviteType.Add);
							}
							return;
						}
					}

					int insertIndex = -1;
					SkipHintItem shItem = new SkipHintItem();
					shItem.Response = response;
					shItem.ActiviteTime = Utils.getCurrentTime();
					// Keeps Level in descending order: new hints go before the first lower Level,
					// so levels [5,3] plus 4 give [5,4,3], and equal levels stay in arrival order.
					for(int i = 0;i<skipHintItems.Count;i++){
						if(response.Level > skipHintItems[i].Response.Level){
							insertIndex = i;
							break;
						}
					}
					if(insertIndex == -1){
						skipHintItems.Add(shItem);
					}else{
						skipHintItems.Insert(insertIndex,shItem);
					}

					foreach (IActiviteUpdater it in updaters) {
						it.UpdateActiviteUpdate(shItem, ActiviteType.Add);
					}
					
				}
			}
		}
	}
}
