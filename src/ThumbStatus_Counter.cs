/*
 * Keeps eleven long counts of thumbnail outcomes, one for each listed ThumbManager.ThumbStatus
 * case, which callers raise by status, merge from another counter or zero. Every change raises
 * PropertyChanged for "Result" only, and that getter rebuilds the text from ToString, so a bound
 * view re-reads one line per count plus the derived Attempted total. Subscribers are kept in a
 * delegate field that is updated without locks by compare-and-swap loops.
 */
using System;

namespace FenteTro
{
	public class ThumbStatus_Counter:System.ComponentModel.INotifyPropertyChanged
	{
		// This member must be provided.
		// It is the backing store for the event.
		private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
		/// <summary>
		/// Each accessor reads the current list, builds a combined or reduced delegate, and stores
		/// it only if the field still holds what was read; if another thread changed it first,
		/// CompareExchange returns that newer value and the loop retries from it, so no concurrent
		/// subscription is lost.
		/// </summary>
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
			// With no subscribers nothing is raised. The field is read once, so a handler removed
			// meanwhile on another thread cannot leave it null between the check and the call.
			System.ComponentModel.PropertyChangedEventHandler handler = this._propertyChanged;
			if (handler != null)
			handler(this, new System.ComponentModel.PropertyChangedEventArgs(info));
		}
		
		/// <summary>
		/// Each count starts at zero and changes only through the Add overloads, AddFromWaiting and
		/// Reset.
		/// </summary>
		private long _Original;
		private long _Original_Missing;
		private long _Original_TooLong;
		private long _Retrieved;
		private long _DB_File;
		private	long _Thumb_TooLong;
		private long _Waiting;
		private	long _Created;
		private	long _Creation_Failed;
		private long _Refreshed;
		private	long _Refresh_Failed;
		
		public ThumbStatus_Counter()
		{
		}
		
		/// <summary>
		/// Sums the other counter's counts into this one field by field and leaves that counter
		/// unchanged; passing this same instance doubles every count, and a null argument throws
		/// before any field changes.
		/// </summary>
		public void Add(ThumbStatus_Counter counter)
		{
			this._Original 			+= counter._Original 			;
			this._Original_Missing 	+= counter._Original_Missing 	;
			this._Original_TooLong	+= counter._Original_TooLong	;
			this._Retrieved 		+= counter._Retrieved			;
			this._DB_File 			+= counter._DB_File				;
			this._Thumb_TooLong		+= counter._Thumb_TooLong		;
			this._Waiting 			+= counter._Waiting 			;
			this._Created 			+= counter._Created 			;
			this._Creation_Failed	+= counter._Creation_Failed		;
			this._Refreshed 		+= counter._Refreshed 			;
			this._Refresh_Failed	+= counter._Refresh_Failed		;
			// Only "Result" is raised, so a binding to a single count property such as Created is
			// not told of the change.
			this.NotifyPropertyChanged("Result");
		}
		
		public void Add(ThumbManager.ThumbStatus status)
		{this.Add(status, 1L);}
		public void Add(ThumbManager.ThumbStatus status, long amount)
		{
			// A status with no case here falls to default and changes nothing, yet "Result" is
			// still raised; a negative amount subtracts.
			switch(status)
			{
				 case ThumbManager.ThumbStatus.Original:			{this._Original 			+= amount; break;}
				 case ThumbManager.ThumbStatus.Original_Missing:	{this._Original_Missing 	+= amount; break;}
				 case ThumbManager.ThumbStatus.Original_TooLong:	{this._Original_TooLong 	+= amount; break;}
				 case ThumbManager.ThumbStatus.Retrieved: 			{this._Retrieved 			+= amount; break;}
				 case ThumbManager.ThumbStatus.DB_File: 			{this._DB_File 				+= amount; break;}
				 case ThumbManager.ThumbStatus.Thumb_TooLong:		{this._Thumb_TooLong 		+= amount; break;}
				 case ThumbManager.ThumbStatus.Waiting: 			{this._Waiting 				+= amount; break;}
				 case ThumbManager.ThumbStatus.Created: 			{this._Created 				+= amount; break;}
				 case ThumbManager.ThumbStatus.Creation_Failed:		{this._Creation_Failed 		+= amount; break;}
				 case ThumbManager.ThumbStatus.Refreshed: 			{this._Refreshed 			+= amount; break;}
				 case ThumbManager.ThumbStatus.Refresh_Failed:		{this._Refresh_Failed 		+= amount; break;}
				default: {break;}
			}
			this.NotifyPropertyChanged("Result");
		}
		
		public void AddFromWaiting(ThumbManager.ThumbStatus status)
		{
			// Moves one item out of Waiting into the given status. With status Waiting the two
			// steps cancel, so 4 stays 4; with an unlisted status only this decrement takes
			// effect.
			this._Waiting--;
			this.Add(status);
		}
		
		public void Reset()
		{
			// Counts are zeroed in place, so any reference held elsewhere sees the reset.
			this._Original 			=0L;
			this._Original_Missing 	=0L;
			this._Original_TooLong	=0L;
			this._Retrieved 		=0L;
			this._DB_File 			=0L;
			this._Thumb_TooLong		=0L;
			this._Waiting 			=0L;
			this._Created 			=0L;
			this._Creation_Failed	=0L;
			this._Refreshed 		=0L;
			this._Refresh_Failed	=0L;
			this.NotifyPropertyChanged("Result");
		}
		
		public override string ToString()
		{
			// Adds each count as "name = value" with a CRLF ending, then Attempted last; a fresh
			// counter yields twelve lines, each ending in 0.
			string output = "";
			output += "_Original = "+this._Original+"\r\n";
			output += "_Original_Missing = "+this._Original_Missing+"\r\n";
			output += "_Original_TooLong = "+this._Original_TooLong+"\r\n";
			output += "_Retrieved = "+this._Retrieved+"\r\n";
			output += "_DB_File = "+this._DB_File+"\r\n";
			output += "_Thumb_TooLong = "+this._Thumb_TooLong+"\r\n";
			output += "_Waiting = "+this._Waiting+"\r\n";
			output += "_Created = "+this._Created+"\r\n";
			output += "_Creation_Failed = "+this._Creation_Failed+"\r\n";
			output += "_Refreshed = "+this._Refreshed+"\r\n";
			output += "_Refresh_Failed = "+this._Refresh_Failed+"\r\n";
			output += "Attempted = "+this.Attempted+"\r\n";
			return output;
		}
		
		public long Original
		{get{return this._Original;}}
		
		public long Original_Missing
		{get{return this._Original_Missing;}}
		
		public long Original_TooLong
		{get{return this._Original_TooLong;}}
		
		public long Retrieved
		{get{return this._Retrieved;}}
		
		public long DB_File
		{get{return this._DB_File;}}
		
		public long Thumb_TooLong
		{get{return this._Thumb_TooLong;}}
		
		public long Waiting
		{get{return this._Waiting;}}
		
		public long Created
		{get{return this._Created;}}
		
		public long Creation_Failed
		{get{return this._Creation_Failed;}}
		
		public long Refreshed
		{get{return this._Refreshed;}}
		
		public long Refresh_Failed
		{get{return this._Refresh_Failed;}}
		
		/// <summary>
		/// Sums every count except Waiting, so items still waiting are not attempted yet; Original
		/// 3, Created 2 and Waiting 5 give 5.
		/// </summary>
		public long Attempted
		{get{return this._Original + this._Original_Missing + this._Original_TooLong + this._Retrieved + this._DB_File + this._Thumb_TooLong + this._Created + this._Creation_Failed + this._Refreshed + this._Refresh_Failed;}}
		
		/// <summary>
		/// Recomputed on each read; this is the name every change notification uses.
		/// </summary>
		public string Result
		{get{return this.ToString();}}
		
	}
}
