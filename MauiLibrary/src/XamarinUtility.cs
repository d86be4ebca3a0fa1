using System;
using System.Collections.Generic;
using MauiLibrary;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls;



#if __ANDROID__
using MauiLibrary.Platforms.Android;
#endif



namespace MauiLibrary;

public class XamarinUtility
{
    public const string URL_OUR_DEALERS = "http://www.company.example/group/dealers";
    public const string URL_GEO = "http://www.google.com/maps/place/55.173367,61.383627/@55.173367,61.383627,17z"; 

    public const string MAIL_SUPPORT = "support@company.example";
    public const string SKYPE_SUPPORT = "company.support";


    public static string EditStringVersion(string version)
    {
        var versionMass = version.Split('.');
        if (versionMass != null && versionMass.Length > 3)
        {
            version = string.Empty;
            for (int m = 0; m < 3; m++)
            {
                if (version.Length > 0)
                {
                    version += "." + versionMass[m];
                }
                else
                {
                    version += versionMass[m];
                }
            }
        }
        return version;
    }
    public static AboutInfo[] arrayPhones = new AboutInfo[2]
        {
            new AboutInfo("+1 (555) 010-0001", new Command(() => { CallNumber("+15550100001"); })),
            new AboutInfo("+1 (555) 010-0002", new Command(() => { CallNumber("+15550100002"); })),
        };

    public static void CallNumber(string cNummer)
    {
        try
        {
            PhoneDialer.Open(cNummer);
        }
        catch
        {
        }
    }

    public static void SendEmailSupport(string mailTo, string nameApp)
    {
        try
        {
            EmailMessage message = new EmailMessage
            {
                Subject = $"{nameApp} {Microsoft.Maui.Devices.DeviceInfo.Platform}",
                To = new System.Collections.Generic.List<string>() { mailTo }
            };
            Email.ComposeAsync(message);
        }
        catch
        {
        }

    }

    public static bool SendEmail(string mailto, string caption, string pathFile, string text)
    {
        return SendEmail(mailto, caption, new string[] { pathFile }, text);
    }

    public static bool SendEmail(string mailto, string caption, IList<string>  pathFiles, string text)
    {
        try
        {
            EmailMessage message = new EmailMessage
            {
                Subject = caption,
                To = new System.Collections.Generic.List<string>() { mailto }
            };

            if (pathFiles.Count > 0)
            {
                for (int e = 0; e < pathFiles.Count; e++)
                {
                    string pathFile = pathFiles[e];
                    if (!string.IsNullOrEmpty(pathFile))
                    {
                        message.Attachments.Add(new EmailAttachment(pathFile));
                    }
                }
            }

            if (!string.IsNullOrEmpty(text))
            {
                message.Body = text;
            }
            
            Email.ComposeAsync(message);
            return true;
        }
        catch (Exception e)
        {
            System.Console.WriteLine(e.Message);
            return false; 
        }
        
    }

   
}

public class AboutInfo
{
    public string caption;
    public Command command;
    public AboutInfo(string caption, Command command)
    {
        this.caption = caption;
        this.command = command;
    }
}
