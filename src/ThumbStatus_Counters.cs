/*
 * Holds an array of ThumbStatus_Counter objects, one per index, plus a total counter that receives
 * every update sent to any index. Add and AddFromWaiting forward each change to the indexed
 * counter first and then to the total, so the total equals the array's sum while updates go
 * through these methods. InitCounterList rebuilds both and raises notifications for the three list
 * properties; count changes are reported by each counter's own event.
 */
namespace FenteTro
{
	using System;

	public class ThumbStatus_Counters:System.ComponentModel.INotifyPropertyChanged
	{
		// This member must be provided.
		// It is the backing store for the event.
		private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
		{
			add
			{
			System.ComponentModel.PropertyChangedEventHandler firstHandler = this._propertyChanged, lastHandler;
			do
			{
				lastHandler = firstHandler;
				System.ComponentModel.PropertyChangedEventHandler newHandler = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Combine(lastHandler, value);
				firstHandler = System.Threading.Interlocked.CompareExchange<System.ComponentModel.PropertyChangedEventHandler>(ref this._propertyChanged, newHandler, lastHandler);
			} while ((object)firstHandler != (object)lastHandler);
			}
			remove
			{
			System.ComponentModel.PropertyChangedEventHandler firstHandler = this._propertyChanged, lastHandler;
			do
			{
				lastHandler = firstHandler;
				System.ComponentModel.PropertyChangedEventHandler newHandler = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Remove(lastHandler, value);
				firstHandler = System.Threading.Interlocked.CompareExchange<System.ComponentModel.PropertyChangedEventHandler>(ref this._propertyChanged, newHandler, lastHandler);
			} while ((object)firstHandler != (object)lastHandler);
			}
		}

		// A little method providing a simple way to fire the event.
		private void NotifyPropertyChanged(string info)
		{
			if (this._propertyChanged != null)
			this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
		}

		ThumbStatus_Counter[] _counterList;
		ThumbStatus_Counter _totalCounter;
		
		/// <summary>
		/// Defaults to a single indexed counter.
		/// </summary>
		public ThumbStatus_Counters():this(1)
		{
		}
		
		public ThumbStatus_Counters(int arraySize)
		{
			this.InitCounterList(arraySize);
		}
		
		/// <summary>
		/// Replaces the array and the total with new zeroed counters instead of resetting them, so
		/// counters obtained earlier keep their old values and their subscribers stay attached to
		/// detached objects. A size of zero leaves only the total; a negative size throws before
		/// anything is replaced.
		/// </summary>
		public void InitCounterList(int arraySize)
		{
			this._counterList = new ThumbStatus_Counter[arraySize];
			for(int num=0; num<arraySize; num++)
			{
				this._counterList[num] = new ThumbStatus_Counter();
			}
			this._totalCounter = new ThumbStatus_Counter();
			this.NotifyPropertyChanged("CounterList");
			this.NotifyPropertyChanged("TotalCounter");
			this.NotifyPropertyChanged("AllCounters");
		}
		
		public ThumbStatus_Counter GetCounter(int index)
		{
			return this._counterList[index];
		}
		
		public void Add(ThumbManager.ThumbStatus status, int arrayIndex)
		{
			this.Add(status, 1L, arrayIndex);
		}

		public void Add(ThumbManager.ThumbStatus status, long amount, int arrayIndex)
		{
			// The array access checks the index, so an out-of-range index throws before the total
			// is touched and the two stay in step.
			this._counterList[arrayIndex].Add(status, amount);
			this._totalCounter.Add(status, amount);
		}
		
		public void AddFromWaiting(ThumbManager.ThumbStatus status, int arrayIndex)
		{
			this._counterList[arrayIndex].AddFromWaiting(status);
			this._totalCounter.AddFromWaiting(status);
		}
		
		public ThumbStatus_Counter[] CounterList
		{get{return this._counterList;}}

		public ThumbStatus_Counter TotalCounter
		{get{return this._totalCounter;}}

		public ThumbStatus_Counter[] AllCounters
		{
			get
			{
				// Builds a new array on every read, with the total first and each indexed counter
				// shifted up by one; two indexed counters give [total, list[0], list[1]].
				ThumbStatus_Counter[] allcounters = new ThumbStatus_Counter[this._counterList.GetLength(0)+1];
				allcounters[0] = this.TotalCounter;
				for(int num=0; num<this._counterList.GetLength(0); num++)
				{
					allcounters[num+1] = this._counterList[num];
				}
				return allcounters;
			}
		}

	}
}
