/*
 * Base data record whose id_ starts at -1 and flag_ at 0. Each construction re-fetches the one
 * static AppData that all records share.
 */
namespace data
{
	public class BaseData
	{
		internal static main.AppData apdat_;
		
		public int id_;
		
		public int flag_;
		
		public bool read_;
	
		public BaseData(){
			apdat_ = main.AppData.GetInstance();
			id_=-1;  flag_=0;
		}
		
		public bool Check(int bit) {
			// True if any bit of the mask is set, so flag_ 5 with bit 6 gives true.
			return ((flag_ & bit) != 0);
		}
		
		public virtual int GetTiming(){
			return 0;
		}
		public virtual bool CheckTerm() {
			return false;
		}
		public virtual bool CheckNotFind() {
			return false;
		}
		
	}
}
