/*
 * Tests car connection through the host's jobs and through small scenes built with SceneBuilder.
 * EngineLoop moves time forward, and CoreStub feeds the core's messages and records them. Several
 * tests build the app with ConnectionJobs.BuildApp and add a component to an inactive object,
 * passing field name and value pairs. They then activate the object, step frames and assert on the
 * car's state, event counts or what the core received.
 */
using Cars.Connection;
using Cars.Connection.Strategies;
using Cars.ToyData;
using Host;
using Sytavan;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using static Host.SceneBuilder;

namespace Cars.Tests
{
	public class ConnectionTests
	{
		[Theory]
		[InlineData("name")]
		[InlineData("closest")]
		public void AppConnectJobConnectsPutsAwayAndLosesTheCar(string how)
		{
			Assert.Equal(0, ConnectionJobs.AppConnect(new[] { how }));
		}

		[Fact]
		public void TheClosestStrategyWaitsForItsPollWindow()
		{
			var car = ConnectionJobs.BuildApp();
			var strategy = Add<ClosestToyConnectionStrategy>(Inactive("Strategy"));
			strategy.gameObject.SetActive(true);
			Object.FindObjectOfType<ToyBoxAdapterContainerBehaviour>().LookForToys(strategy);
			// Twenty advertisements over two seconds are not enough, so the car must still be
			// unconnected here.
			for (var i = 0; i < 20; i++)
			{
				CoreStub.Push("advertise");
				EngineLoop.RunFor(0.1f);
			}
			Assert.Equal(ToyState.NotConnected, car.State);
			// Seven more bring the total to 2.7 seconds, and by then the closest car must be
			// connected.
			for (var i = 0; i < 7; i++)
			{
				CoreStub.Push("advertise");
				EngineLoop.RunFor(0.1f);
			}
			Assert.Equal(ToyState.Connected, car.State);
		}

		[Fact]
		public void WithThePhonesBluetoothOffTheClosestSearchHearsNoCar()
		{
			var car = ConnectionJobs.BuildApp();
			// With bluetooth off in the core, forty advertisements over four seconds must raise no
			// Connecting event and leave the car unconnected.
			CoreStub.Set("bluetooth", "off");
			var strategy = Add<ClosestToyConnectionStrategy>(Inactive("Strategy"));
			strategy.gameObject.SetActive(true);
			var toyBox = Object.FindObjectOfType<ToyBoxAdapterContainerBehaviour>();
			var connecting = 0;
			toyBox.Connecting += (s, e) => connecting++;
			toyBox.LookForToys(strategy);
			for (var i = 0; i < 40; i++)
			{
				CoreStub.Push("advertise");
				EngineLoop.RunFor(0.1f);
			}
			Assert.Equal(0, connecting);
			Assert.Equal(ToyState.NotConnected, car.State);
		}

		[Fact]
		public void ConnectionEventsJobTellsOfTheCarAndBluetooth()
		{
			Assert.Equal(0, ConnectionJobs.ConnectionEvents(new string[0]));
		}

		[Fact]
		public void PuttingTheCarAwayOnPurposeIsNoDisconnection()
		{
			var car = ConnectionJobs.BuildApp();
			var go = Inactive("ConnectionScene");
			// The disconnect timeout is one second. The two seconds run after Disconnect are
			// therefore long enough for OnToyDisconnected to fire if a deliberate disconnect
			// counted as a disconnection.
			var connectionEvent = Add<ToyConnectionEvent>(go, "_bluetoothDisconnectTimeoutSeconds", 1f, "OnToyConnected", new UnityEvent(),
				"OnToyDisconnected", new UnityEvent(), "OnBluetoothEnabled", new UnityEvent(), "OnBluetoothDisabled", new UnityEvent());
			var disconnected = 0;
			connectionEvent.OnToyDisconnected.AddListener(() => disconnected++);
			go.SetActive(true);
			ConnectionJobs.Connect(car);
			car.Disconnect();
			EngineLoop.RunFor(2f);
			Assert.Equal(0, disconnected);
		}

		[Fact]
		public void AppCommandsJobReachesTheCarAndRaisesEachReplyOnce()
		{
			Assert.Equal(0, ConnectionJobs.AppCommands(new string[0]));
		}

		[Fact]
		public void AClosedScreensCarHearsNoMoreFromTheCar()
		{
			var car = ConnectionJobs.BuildApp();
			ConnectionJobs.Connect(car);
			var screen = Add<Cars.ToyAdapter.LMQToyAdapterContainerBehaviour>(Inactive("Screen"));
			screen.gameObject.SetActive(true);
			int saved = 0, heardWhenClosed = 0;
			car.ConfigurationSaved += (s, e) => saved++;
			screen.ConfigurationSaved += (s, e) => heardWhenClosed++;
			Object.Destroy(screen.gameObject);
			// One frame is stepped so the destroyed screen is gone before the save.
			EngineLoop.Frame();
			// The core's message count from before the save tells Settle where to start.
			var mark = CoreStub.Count;
			car.SaveConfiguration();
			SdkJobs.Settle(mark);
			// The car's own listener hears the save once, and the destroyed screen's listener must
			// hear nothing.
			Assert.Equal(1, saved);
			Assert.Equal(0, heardWhenClosed);
		}

		[Fact]
		public void ToyDataJobCollectsTheCarsData()
		{
			Assert.Equal(0, ConnectionJobs.ToyData(new string[0]));
		}

		[Theory]
		[InlineData("3456", "French", "")]
		[InlineData("5", "Italian", "Italian")]
		public void TheToyLanguageComesFromTheAudioCrc(string crc, string language, string pending)
		{
			var car = ConnectionJobs.BuildApp();
			// The audio CRC reported by the core decides the language. Here 3456 gives French with
			// nothing pending, and 5 gives Italian with Italian still pending.
			CoreStub.Set("audiocrc", crc);
			var go = Inactive("ToyData");
			var data = Add<ToyDataVersionProviderBehaviour>(go, "_lastResponseTimeout", 5f);
			go.SetActive(true);
			EngineLoop.Frame();
			ConnectionJobs.Connect(car);
			// Eight seconds is longer than the five-second response timeout set on the provider.
			EngineLoop.RunFor(8f);
			Assert.Equal(language, data.ToyLanguage);
			// A null pending language is compared as empty.
			Assert.Equal(pending, data.PendingLanguage ?? "");
		}

		[Fact]
		public void BatteryJobFollowsTheBatteryAndCharger()
		{
			Assert.Equal(0, ConnectionJobs.Battery(new string[0]));
		}

		[Fact]
		public void TheBatteryIsAskedForWhileTheCarIsLinkedAfterItsHandshake()
		{
			var car = ConnectionJobs.BuildApp();
			// The core answers the handshake, so two frames later the car must be Handshook.
			CoreStub.Set("handshake", "handshook");
			Assert.True(ConnectionJobs.Connect(car));
			EngineLoop.Frames(2);
			Assert.Equal(ToyState.Handshook, car.State);
			// The battery percentage is expected within three frames, even though the poll period
			// is five seconds.
			var battery = Add<Cars.Sensors.ToyBatteryPercentageBehaviour>(Inactive("Battery"), "_pollSeconds", 5f);
			battery.gameObject.SetActive(true);
			EngineLoop.Frames(3);
			Assert.Equal(87f, battery.BatteryPercentage);
		}

		[Fact]
		public void TouchIsOffWhileTheCarDrives()
		{
			Assert.Equal(0, ConnectionJobs.CapTouch(new string[0]));
			// After the job, the core's enablecaptouch enable value must read 1.
			Assert.Equal("1", CoreStub.Get("enablecaptouch.enable"));
		}

		[Fact]
		public void SensorDataJobTurnsTheStreamIntoEvents()
		{
			Assert.Equal(0, ConnectionJobs.SensorData(new string[0]));
		}
	}
}
