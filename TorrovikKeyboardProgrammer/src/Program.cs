/*
 * Builds the dependency-injection container before any form exists, because SequenceEditor
 * resolves its factory from Program.ServiceProvider in its constructor.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Torrovik.Keyboard.Programmer.ServiceConfiguration;
using Microsoft.Extensions.DependencyInjection;

namespace Torrovik.Keyboard.Programmer
{
	internal static class Program
	{
		private static IServiceProvider _serviceProvider;

		public static IServiceProvider ServiceProvider
		{
			get
			{
				// Main never runs in the Windows Forms designer, so each get builds a fresh
				// container to let controls construct there.
				if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
				{
					return new ServiceCollection().ConfigureTorrovikServices().BuildServiceProvider();
				}
				return _serviceProvider;
			}
			private set { _serviceProvider = value; }
		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			var services = new ServiceCollection();
			services.ConfigureTorrovikServices();
			ServiceProvider = services.BuildServiceProvider();

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new Form1());
		}
	}
}
