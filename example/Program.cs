using System;
using System.Windows.Forms;
using ABB.Robotics.Tps.Resources;

namespace ABB.Robotics.Processes.PickMaster
{
	/// <summary>
	/// Does the part of the PickMaster application: opens the event log view
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main()
		{
			// Strings and images come from the resources of the assembly that holds PmProject.
			TpsResourceManager resMan = new TpsResourceManager("ABB.Robotics.Processes.PickMaster.Strings", typeof(PmProject).Assembly);
			Application.Run(new PmViewErrorMessages(new PmProject(), resMan));
		}
	}
}
