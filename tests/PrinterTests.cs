using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiteZa;
using MiteZa.code;
using MiteZa.fsettings;
using MiteZa.fsettings.workflow;
using Xunit;

/// <summary>
/// Printer connection (jobs G1-G11): the HTTP POST upload of a slice job (G9) to a stand-in printer on
/// 127.0.0.1 that the machine's upload settings point at, through the uploader its panel builds.
/// </summary>
[Collection("Program state")]
public class PrinterConnectionTests
{
    private static string SliceJob()
    {
        string file = Path.Combine(Path.GetTempPath(), "miteza-upload-job.zip");
        using (var zip = new Ionic.Zip.ZipFile())
        {
            zip.AddEntry("layer0.png", new byte[] { 1, 2, 3, 4 });
            zip.Save(file);
        }
        return file;
    }

    private static MultipartFileUploader UploaderOfTheCurrentMachine(List<string> errors)
    {
        Machine machine = PrintSession.GetCurrentMachine();
        // As FileUploadViewModel builds it from the machine's HTTP upload fields.
        return new MultipartFileUploader((failed, result, message) => { if (failed || !string.IsNullOrEmpty(message)) errors.Add(message); }, (m, c, t, d) => { }, machine.HttpUploadParamName, machine.HttpUploadParamFileName);
    }

    [Fact]
    public void HttpUploadSendsTheSliceJobToTheMachinesUploadAddress()
    {
        Program.StartBehindTheChecks();
        if (PrintSession.GetCurrentMachine() == null)
            AppBootstrap.LoadMachineAndProfile();
        Machine machine = PrintSession.GetCurrentMachine();
        string url = machine.HttpUploadUrl, field = machine.HttpUploadParamName, nameField = machine.HttpUploadParamFileName;
        string job = SliceJob();
        using (var printer = new MiteZa.Stubs.HttpUploadPrinter())
        {
            try
            {
                machine.HttpUploadUrl = printer.Url;
                machine.HttpUploadParamName = "file";
                machine.HttpUploadParamFileName = "jobname";
                var errors = new List<string>();
                MultipartFileUploader uploader = UploaderOfTheCurrentMachine(errors);

                Assert.Equal(string.Empty, uploader.PrepareUpload(machine.HttpUploadUrl, job, "part.zip"));
                uploader.UploadAsync().Wait(20000);

                Assert.Empty(errors);
                MiteZa.Stubs.HttpUploadPrinter.Part sent = printer.Received.Single(p => p.Name == "file");
                Assert.Equal(File.ReadAllBytes(job), sent.Data);
                Assert.Equal("miteza-upload-job.zip", sent.FileName);
                Assert.Equal("part.zip", Text(printer.Received.Single(p => p.Name == "jobname").Data));
            }
            finally
            {
                machine.HttpUploadUrl = url;
                machine.HttpUploadParamName = field;
                machine.HttpUploadParamFileName = nameField;
            }
        }
    }

    private static string Text(byte[] data) => System.Text.Encoding.UTF8.GetString(data);

    [Fact]
    public void HttpUploadRefusesAFileThatIsNoSliceJobAndAMachineWithoutUploadAddress()
    {
        Program.StartBehindTheChecks();
        if (PrintSession.GetCurrentMachine() == null)
            AppBootstrap.LoadMachineAndProfile();
        string notZip = Path.Combine(Path.GetTempPath(), "miteza-upload-nozip.txt");
        File.WriteAllText(notZip, "text");
        var uploader = new MultipartFileUploader(null, null, "file");

        Assert.NotEqual(string.Empty, uploader.PrepareUpload("http://127.0.0.1:1/", notZip));
        Assert.NotEqual(string.Empty, uploader.PrepareUpload(null, SliceJob()));
    }

    [Fact]
    public void HttpUploadToAnAddressWhereNoPrinterListensReportsTheFailure()
    {
        Program.StartBehindTheChecks();
        var errors = new List<string>();
        var uploader = new MultipartFileUploader((failed, result, message) => { if (failed) errors.Add(message); }, (m, c, t, d) => { }, "file");
        string url;
        using (var printer = new MiteZa.Stubs.HttpUploadPrinter())
            url = printer.Url;

        Assert.Equal(string.Empty, uploader.PrepareUpload(url, SliceJob()));
        uploader.UploadAsync().Wait(20000);

        Assert.Single(errors);
        Assert.StartsWith(ResourceStrings.ResourceString227(), errors[0]);
    }
}
