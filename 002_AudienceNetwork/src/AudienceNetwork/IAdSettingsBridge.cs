/*
 * Internal interface for ad settings: registering test devices and setting a URL prefix.
 */
using UnityEngine;

namespace AudienceNetwork
{
    internal interface IAdSettingsBridge
    {
		void addTestDevice(string deviceID);
		void setUrlPrefix(string urlPrefix);
	}
}
