/*
 * Compile-time constants for the NeoId, community, cafe and Naver login setup, including the login
 * client id and client secret.
 */
using UnityEngine;

internal static class GLinkConfig {
	public const string NeoIdConsumerKey = "YOUR_NEOID_CONSUMER_KEY";
	public const int CommunityId = 0;
	public const string Language = "";
	public const string NaverLoginClientId = "YOUR_NAVER_LOGIN_CLIENT_ID";
	public const string NaverLoginClientSecret = "YOUR_NAVER_LOGIN_CLIENT_SECRET";
	public const int CafeId = 0;
}
