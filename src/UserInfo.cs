using UnityEngine;

/// <summary>
/// One companion-app user: the avatar image, the service's user id, and 1 for the adult, 0 for a
/// child.
/// </summary>
public struct UserInfo
{
	public Texture _texture;
	public string _user_id;
	public int _adult;
}
