/// <summary>
/// Exposes the shared CreateRoom.instance through a static getter.
/// </summary>
public class CreateRoomInter 
{
	public static CreateRoom GetCreateRoom()
	{
		return CreateRoom.instance;
	}
}
