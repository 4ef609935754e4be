// The server that HTTP talks to: the value indexes HTTP.m_HostList and m_AssetHostList
// (0 localhost, 2 stg, 3 the production host, 4 the second stg entry used for the US build).
public enum HTTP_HOST
{
	LOCALHOST = 0,
	STG = 2,
	PROD = 3,
	STG_US = 4,
}
