/*
 * Sends analytics events carrying app and session data, with the advertising id included only when
 * consent has been given. TrackAppOpen starts a new session id, so events sent before it carry a
 * null session_id.
 */
using Dalmevan.Sauce.Internal.GDPR;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Dalmevan.Sauce.Internal.Analytics.Trackers
{
	public static class DalmevanTrackers
	{
		const string TAG = "DalmevanTrackers";

		static bool _consent;

		const string os = "android";
		static string _sessionId;

		public static void SetConsent(bool consent)
		{
			_consent = consent;
		}

		public static void TrackAppOpen()
		{
			_sessionId = Guid.NewGuid().ToString();
			TrackEvent("app_open");
		}

		public static void TrackFsShown()
		{
			TrackEvent("fs_shown");
		}

		public static void TrackRvShown()
		{
			TrackEvent("rv_shown");
		}

		public static void TrackCrossPromoEvent(string eventName, string promotedBundleId, string videoName)
		{
			// Cross-promotion events carry their own parameter set without the advertising id;
			// video_name keeps only the last path segment, so "promo/clip.mp4" becomes "clip.mp4".
			var parameters = new Dictionary<string, string>()
			{
				{ "bundle_id_source_game", Application.identifier},
				{ "bundle_id_promoted_game", promotedBundleId},
				{ "video_name", videoName.Split('/').Last()},
				{ "platform", os},
				{ "session_id", _sessionId},
				{ "voodoosauce_version", "3.5.0"}
			};
            
			DalmevanTrackersAPI.Track(new TrackersParams
			{
				event_name = eventName,
				parameters = parameters
			},
                null,
                null,
                true 
            );
		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate key, so a dictionary passed in must not already
		/// contain any of the keys added below.
		/// </summary>
		static void TrackEvent(string eventName, Dictionary<string, string> parameters = null)
		{
			if (parameters == null)
				parameters = new Dictionary<string, string>();
            
			parameters.Add("bundle_id", Application.identifier);
			parameters.Add("voodoosauce_version", "3.5.0");
			parameters.Add("app_version", Application.version);
			parameters.Add("session_id", _sessionId);
			parameters.Add("platform", os);
			// Without consent, the advertising id is replaced by a fixed placeholder string.
			parameters.Add("idfa", _consent ? DalmevanGDPR.GetIDFA() : "no_consent_given");
			parameters.Add("__localisation", "true");
        
			DalmevanTrackersAPI.Track(new TrackersParams
			{
				event_name = eventName,
				parameters = parameters
			},
                null,
                null,
                false
            );
		}
	}
}
