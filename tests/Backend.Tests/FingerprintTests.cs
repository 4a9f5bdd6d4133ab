/*
 * Enrols a random 16-byte template for a fresh account, restarts the service to show that stored
 * prints are loaded back and matched, then removes them by account. A final pass inserts a row
 * whose template can't be parsed, to show that loading skips it without blocking later enrolments.
 * Each simulated scan jitters every byte of the same base finger, so a match relies on the
 * service's tolerance rather than on identical bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceService.Devices;
using DPUruNet;
using Xunit;

public class FingerprintTests
{
    [Fact]
    public void StoredFingerprintIsIdentifiedAddedOnceAndRemovedByAccount()
    {
        var random = new Random();
        var finger = new byte[16];
        // A random base finger per run means prints left behind by earlier runs should not match
        // this one.
        random.NextBytes(finger);
        // Another scan of the same finger differs a little in each feature.
        Fmd Scan(int noise) => new Fmd(finger.Select(b => (byte)Math.Clamp(b + random.Next(-noise, noise + 1), 0, 255)).ToArray());
        var account = "acct-" + Guid.NewGuid();

        var fingerprintService = new FingerprintService.FingerprintService(new ConfigurationService.ConfigurationService());
        fingerprintService.Start();
        // Two scans are enrolled together under one account; the returned record must carry that
        // account.
        var added = fingerprintService.AddAccountFingerprint(account, new List<FingerprintData> { new FingerprintData { Fmd = Scan(2) }, new FingerprintData { Fmd = Scan(2) } }, "token");
        Assert.Equal(account, added.AccountId);
        // Enrolling a scan of the same finger under a different account must hand back the
        // existing record's Id, so the finger is stored only once.
        Assert.Equal(added.Id, fingerprintService.AddAccountFingerprint("acct-" + Guid.NewGuid(), new List<FingerprintData> { new FingerprintData { Fmd = Scan(2) } }, "other").Id);

        // A restarted service finds the finger among the stored ones; another finger is not found.
        fingerprintService = new FingerprintService.FingerprintService(new ConfigurationService.ConfigurationService());
        fingerprintService.Start();
        // Scan(3) varies each byte by up to ±3, wider than the ±2 used at enrolment, so
        // identification has to tolerate a little more drift than was stored.
        Assert.Equal(account, fingerprintService.IdentifyFingerprint(Scan(3)).AccountId);
        // XOR with 0x80 flips the top bit of every byte, moving each value by 128 (0x10 becomes
        // 0x90), far outside the scan noise, so no stored print may match.
        Assert.Null(fingerprintService.IdentifyFingerprint(new Fmd(finger.Select(b => (byte)(b ^ 0x80)).ToArray())));
        Assert.Equal(account, fingerprintService.GetAccountFingerprint(account).AccountId);

        fingerprintService.RemoveAccountFingerprint(account);
        // After removal by account, neither identification nor lookup by account finds the print.
        Assert.Null(fingerprintService.IdentifyFingerprint(Scan(3)));
        Assert.Null(fingerprintService.GetAccountFingerprint(account));

        // A stored print whose template can't be read is left out, and a print enrolled after it is found under its own account.
        var broken = "acct-" + Guid.NewGuid();
        using (var database = new DatabaseService.EfDbContext())
        {
            // The row goes straight into the database, bypassing the service, so its template text
            // is not a valid FMD.
            database.Fingerprints.Add(new DatabaseService.Fingerprint { AccountId = broken, FmdData = "broken", Created = DateTime.Now, LastAccessed = DateTime.Now });
            database.SaveChanges();
        }
        fingerprintService = new FingerprintService.FingerprintService(new ConfigurationService.ConfigurationService());
        // Start loads every stored row, including the unreadable one, and must carry on past it.
        fingerprintService.Start();
        fingerprintService.AddAccountFingerprint(account, new List<FingerprintData> { new FingerprintData { Fmd = Scan(2) } }, "token");
        Assert.Equal(account, fingerprintService.IdentifyFingerprint(Scan(3)).AccountId);
        // Both accounts are removed so that later runs start without these rows.
        fingerprintService.RemoveAccountFingerprint(broken);
        fingerprintService.RemoveAccountFingerprint(account);
    }
}
