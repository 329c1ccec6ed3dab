/*
 * Result holder: res is 0 on Success, and -1, the default, on WWWError.
 */
namespace Renbemex
{
	using LitJson;

	public class CallbackData
	{
		public int res = -1;
		public string errMsg = string.Empty;
		public JsonData data;

		public bool Success {
			get {
				return res == 0;
			}
		}

		public bool WWWError {
			get {
				return res == -1;
			}
		}
	}
}
