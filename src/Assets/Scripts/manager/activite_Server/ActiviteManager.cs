using System;
using System.Collections.Generic;
using com.think.manager;
using com.think.messages;

namespace com.think.manager.activite_Server
{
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
		private List<SkipHintItem> sLis = new List<SkipHintItem>();

		public void regist(IActiviteUpdater _updater,bool getValueNow)
		{
			if (!updaters.Contains(_updater))
			{
				updaters.Add(_updater);
				if (getValueNow)
				{
					foreach(SkipHintItem it in sLis){
						_updater.UpdateActiviteUpdate (it, ActiviteType.Add);
					}
				}
			}
		}

		public SkipHintItem GetLastSkipHintItem(){
			if (sLis.Count > 0) {
				SkipHintItem sh = sLis[0];
				if (sh.Response.Time > 0) {
					sh.Response.Time -=(int)(Utils.getCurrentTime() - sh.ActiviteTime);
					sh.ActiviteTime += (int)(Utils.getCurrentTime() - sh.ActiviteTime);
					if (sh.Response.Time > 0) {
						return sh;
					}else{
						sLis.RemoveAt(0);
						return GetLastSkipHintItem ();
					}
				}else{
					return sLis[0];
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

		public void RemoveSkipHintItem(int id){
			foreach(SkipHintItem sh in sLis){
				if(sh.Response.Id == id){
					sLis.Remove(sh);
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
			sLis.Clear ();
		}

		public SkipHintResponse Response{
			set {
				if(value.Type == 2){
					foreach(SkipHintItem sh in sLis){
						if (sh.Response.Id == value.Id) {
							foreach (IActiviteUpdater it in updaters) {
								it.UpdateActiviteUpdate(sh, ActiviteType.Del);
							}
							sLis.Remove(sh);
							break;
						}
					}
				}else{
					SkipHintResponse response = value;
					for(int i = 0;i<sLis.Count;i++){
						if(response.Id == sLis[i].Response.Id){
							sLis[i].Response = response;
							sLis[i].ActiviteTime = Utils.getCurrentTime();
							foreach (IActiviteUpdater it in updaters) {
								it.UpdateActiviteUpdate(sLis[i], ActiviteType.Add);
							}
							return;
						}
					}

					int add_roider = -1;
					SkipHintItem shItem = new SkipHintItem();
					shItem.Response = response;
					shItem.ActiviteTime = Utils.getCurrentTime();
					for(int i = 0;i<sLis.Count;i++){
						if(response.Level > sLis[i].Response.Level){
							add_roider = i;
							break;
						}
					}
					if(add_roider == -1){
						sLis.Add(shItem);
					}else{
						sLis.Insert(add_roider,shItem);
					}

					foreach (IActiviteUpdater it in updaters) {
						it.UpdateActiviteUpdate(shItem, ActiviteType.Add);
					}
					
				}
			}
		}
	}
}
