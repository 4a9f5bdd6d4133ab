using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using DeviceService;
using DeviceService.Devices;
using DeviceService.Helpers;
using HidLibrary;
using Xunit;

public class DeviceTests : IDisposable
{
    private readonly TestSettings changed = new TestSettings();
    private ConfigurationService.ConfigurationService settings => changed.Settings;
    /// <summary>
    /// Stays null in a test that never starts devices, such as the serial one, hence the null check
    /// in Dispose.
    /// </summary>
    private DeviceService.DeviceService deviceService;
    private readonly List<string> alerts = new List<string>();

    /// <summary>
    /// Starts the devices as App does, with the given Devices.* settings (put back afterwards).
    /// </summary>
    private iDeviceService StartDevices(params string[] nameValues)
    {
        // Settings are set before the service is built, and alerts are subscribed before Start, so
        // both apply from the first step of startup.
        changed.Set(nameValues);
        var languageService = new LanguageService.LanguageService();
        languageService.Start();
        deviceService = new DeviceService.DeviceService(settings, languageService);
        deviceService.DeviceAlert += (s, alert) => alerts.Add(alert);
        deviceService.Start();
        return deviceService;
    }

    public void Dispose()
    {
        deviceService?.Stop();
        changed.Dispose();
    }

    [Fact]
    public void DevicesComeFromSettingsAndNoReaderIsThePlainOne()
    {
        // Names and values alternate. A MagneticStripeReader of None gives the mock reader, which
        // serves both reader interfaces and raises no alert. Devices not named in the settings
        // still each get an instance.
        var devices = StartDevices("Devices.MagneticStripeReader", "None", "Devices.CastlesTerminal", "UPT1000", "Devices.BillValidatorReader", "None");
        Assert.IsType<MockMagneticStripeReader>(devices.GetDevice<iCardReader>());
        Assert.Same(devices.GetDevice<iCardReader>(), devices.GetDevice<iMagneticStripeReader>());
        Assert.DoesNotContain(alerts, a => a.Contains("MagneticStripeReader"));
        Assert.IsType<MockBillValidator>(devices.GetDevice<iBillValidator>());
        Assert.IsType<UPT1000>(devices.GetDevice<iCastlesTerminal>());
        Assert.IsType<AValueGPIO>(devices.GetDevice<iDoorSwitch>());
        Assert.All(new object[] { devices.GetDevice<iBarcodeScanner>(), devices.GetDevice<iFingerprintScanner>(), devices.GetDevice<iSensorBoard>(),
            devices.GetDevice<iCamera>(), devices.GetDevice<iUCB>(), devices.GetDevice<iRfidReader>(), devices.GetDevice<iNayaxTerminal>() }, Assert.NotNull);
    }

    [Fact]
    public void SecureMoirParsesTheHidReport()
    {
        // Plugged in before StartDevices, so the device is present when the SecureMoir reader is
        // chosen.
        var usb = new HidDevice(0xACD, 0x2510);
        HidDevices.Plug(usb);
        var reader = Assert.IsType<SecureMoir>(StartDevices("Devices.MagneticStripeReader", "SecureMoir").GetDevice<iCardReader>());
        CardData read = null;
        var errors = 0;
        reader.CardRead += (s, card) => read = card;
        reader.CardReadError += (s, e) => errors++;

        var masked = Encoding.ASCII.GetBytes(";405501******1111=1812?");
        // The report is ten header bytes with the masked track's length at index 6, then the 23
        // masked bytes, 24 encrypted bytes and a 10-byte key serial number: 67 bytes in all. The
        // encrypted part comes back as hex ("AB" 24 times), and the serial bytes 1 to 10 come back
        // as "0102030405060708090A".
        var report = new byte[] { 0x60, 0, 0, 0x80, 0, 0, (byte)masked.Length, 0, 0x02, 0x82 }
            .Concat(masked).Concat(Enumerable.Repeat((byte)0xAB, 24)).Concat(Enumerable.Range(1, 10).Select(i => (byte)i)).ToArray();
        usb.Receive(report);
        Assert.Equal(";405501******1111=1812?", read.Track2Masked);
        Assert.Equal(string.Concat(Enumerable.Repeat("AB", 24)), read.Track2);
        Assert.Equal("0102030405060708090A", read.KeySerialNumber);
        // A report with 0 at index 6 and no data raises exactly one read error.
        usb.Receive(new byte[] { 0x60, 0, 0, 0x80, 0, 0, 0, 0, 0, 0 });
        Assert.Equal(1, errors);
        // HidDevices is static, so the device is removed again for the tests that follow.
        usb.Unplug();
    }

    [Fact]
    public void DoorAndFingerprintReachTheirListeners()
    {
        var devices = StartDevices();
        FingerprintData print = null;
        var scanner = (MockFingerprintScanner)devices.GetDevice<iFingerprintScanner>();
        scanner.FingerprintScanned += (s, p) => print = p;
        scanner.CaptureFingerprint();
        // The mock is fed an Fmd directly, and its bytes come back unchanged through the event's
        // FmdData.
        scanner.OnFingerprintScanned(new DPUruNet.Fmd(new byte[] { 1, 2, 3 }));
        Assert.True(print.IsValidScan);
        Assert.Equal(new byte[] { 1, 2, 3 }, print.FmdData.ToFmd().Bytes);

        // The door button opens the operator door once the debounce after start has passed; a press within the
        // debounce is ignored, the next one closes the door.
        var door = new List<string>();
        var doorSwitch = devices.GetDevice<iDoorSwitch>();
        doorSwitch.DoorOpened += (s, e) => door.Add("opened");
        doorSwitch.DoorClosed += (s, e) => door.Add("closed");
        // Waits out the debounce after start. The second press comes at once and is ignored, since
        // the door is still open 300 ms later. The third press, about 1.4 seconds after the first,
        // closes the door.
        Thread.Sleep(2600);
        GPIOWrapper.PressButton();
        Assert.True(SpinWait.SpinUntil(() => door.Count == 1, 2000));
        Assert.True(((iToggleSwitch)doorSwitch).IsDoorOpen);
        GPIOWrapper.PressButton();
        Thread.Sleep(300);
        Assert.True(((iToggleSwitch)doorSwitch).IsDoorOpen);
        Thread.Sleep(1100);
        GPIOWrapper.PressButton();
        Assert.True(SpinWait.SpinUntil(() => door.Count == 2, 2000));
        Assert.Equal(new[] { "opened", "closed" }, door);
    }

    /// <summary>
    /// A frame STX, data, ETX, LRC (XOR of all before it), answered after the terminal's ACK.
    /// </summary>
    private class FrameCommand : SerialCommand, iSerialCommand
    {
        public FrameCommand(byte[] frame, int timeout)
        {
            command = frame;
            acknowledgment = new[] { ACK };
            this.timeout = timeout;
        }

        public override void SetResponse(byte[] chunk)
        {
            // A lone ACK before any data is skipped so that it doesn't start the response. Chunks
            // are then joined until the byte before last is ETX (0x03). The command completes true
            // only when the last byte equals the LRC of everything before it; three bytes (STX,
            // ETX, LRC) is the shortest frame checked.
            if (response == null && chunk.Length == 1 && chunk[0] == ACK)
                return;
            response = response == null ? chunk : response.Concat(chunk).ToArray();
            if (response.Length >= 3 && response[response.Length - 2] == 0x03)
                Complete(CalculateLRC(response.Take(response.Length - 1).ToArray()) == response.Last());
        }
    }

    private static byte[] Frame(string data)
    {
        var frame = new byte[] { 0x02 }.Concat(Encoding.ASCII.GetBytes(data)).Concat(new byte[] { 0x03 }).ToArray();
        return frame.Concat(new[] { SerialCommand.CalculateLRC(frame) }).ToArray();
    }

    [Fact]
    public void SerialCommandsCompleteOnTheirFramesOrTimeOutAndRunnerCommandsRepeat()
    {
        // A bare line: the UPT1000's own line has the stand-in terminal answering on it.
        var kiosk = new SerialLine();
        // Joined to the kiosk end: the runner works on that end, and the test plays the terminal
        // on this one.
        var line = new SerialLine(kiosk);
        var runner = new SerialCommandRunner(kiosk);
        runner.Start();
        var results = new List<bool>();
        var command = new FrameCommand(Frame("6"), 2000);
        command.CommandComplete += (s, ok) => results.Add(ok);
        // Plays the terminal: it reads the command, sends ACK, then sends the reply in two writes
        // (4 bytes, then the rest) so the response must be joined from chunks. It then waits for
        // the kiosk's ACK and answers the resubmitted command with a frame whose LRC byte is
        // flipped.
        var answer = new Thread(() =>
        {
            Assert.Equal(Frame("6"), line.ReadChunk(1000));
            line.Write(new byte[] { SerialCommand.ACK }, 0, 1);
            var reply = Frame("1SN0042");
            line.Write(reply, 0, 4);
            line.Write(reply, 4, reply.Length - 4);
            Assert.Equal(new[] { SerialCommand.ACK }, line.ReadChunk(1000));
            line.ReadChunk(1000);
            var bad = Frame("1SN0042");
            bad[bad.Length - 1] ^= 0xFF;
            line.Write(bad, 0, bad.Length);
        });
        answer.Start();
        // Results are checked right after each SubmitCommand, so the test relies on it returning
        // only once the command has completed or timed out.
        runner.SubmitCommand(command);
        Assert.Equal(Frame("1SN0042"), command.GetResponse());
        runner.SubmitCommand(command);
        answer.Join();
        // Nothing answers this one, so it fails after 200 ms and gives the third result.
        var silent = new FrameCommand(Frame("7"), 200);
        silent.CommandComplete += (s, ok) => results.Add(ok);
        runner.SubmitCommand(silent);
        Assert.Equal(new[] { true, false, false }, results);
        // The silent command's answer comes late; the next command drops it and reads its own.
        Assert.Equal(Frame("7"), line.ReadChunk(0));
        line.Write(Frame("1LATE"), 0, Frame("1LATE").Length);
        var next = new FrameCommand(Frame("6"), 2000);
        var good = new Thread(() => { Assert.Equal(Frame("6"), line.ReadChunk(1000)); line.Write(Frame("1GOOD"), 0, Frame("1GOOD").Length); });
        good.Start();
        runner.SubmitCommand(next);
        good.Join();
        Assert.Equal(Frame("1GOOD"), next.GetResponse());

        var heard = new List<string>();
        // With no command bytes this only listens. As a runner command with a zero interval it
        // runs again and again, each run waiting up to 300 ms for a frame.
        var listener = new FrameCommand(null, 300);
        // Bytes 1 and 2 skip STX and give the two data characters.
        listener.CommandComplete += (s, ok) => { if (ok) heard.Add(Encoding.ASCII.GetString(listener.GetResponse(), 1, 2)); };
        runner.AddRunnerCommand("SessionListener", new RunnerCommand { SerialCommand = listener, Interval = TimeSpan.Zero, LastRun = DateTime.Now });
        // The five-byte frame arrives as 3 bytes and then 2.
        line.Write(Frame("5A"), 0, 3);
        line.Write(Frame("5A"), 3, 2);
        Assert.True(SpinWait.SpinUntil(() => heard.Count == 1, 2000));
        // 400 ms is longer than one listener run, so at least one run times out empty before "5B"
        // is written. The check then shows that a later run still catches it.
        Thread.Sleep(400);
        line.Write(Frame("5B"), 0, 5);
        Assert.True(SpinWait.SpinUntil(() => heard.Count == 2, 2000));
        Assert.Equal(new[] { "5A", "5B" }, heard);
        runner.Stop();
    }
}
