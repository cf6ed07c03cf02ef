// Stand-in for Prime31's Facebook event hub: no session ever opens, so the stand-in never raises it.
using System;

namespace Prime31
{
	public static class FacebookManager
	{
		public static Action sessionOpenedEvent;
	}
}
