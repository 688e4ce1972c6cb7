namespace ABB.Robotics.Processes.PickMaster
{
	/// <summary>
	/// The PickMaster project the views are opened for
	/// </summary>
	public class PmProject
	{
	}
}
