/*
 * A stub for the audience service in the editor or on unsupported platforms. Setup always
 * succeeds, the birth year is ignored, the age is always 0 and the audience mode is always
 * CHILDREN.
 */
using UnityEngine;
using DJsonSerializer;

namespace TabTale.Plugins.PSDK
{
	public class UnityPsdkAudience : IPsdkAudience, IPsdkService
	{
		#region IPsdkService implementation
		
		public bool Setup ()
		{
			return true;
		}

		public IPsdkAudience GetImplementation ()
		{
			return this;
		}

		public void psdkStartedEvent ()
		{
		}

		#endregion

		public void SetBirthYear (int birthYear)
		{
		}

		public int GetAge ()
		{
			return 0;
		}

		public PSDKAudienceMode GetAudienceMode ()
		{
			return PSDKAudienceMode.CHILDREN;
		}
	}
}
