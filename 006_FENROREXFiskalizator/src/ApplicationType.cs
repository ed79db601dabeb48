/*
 * Maps the configured application branch, held in Config.AppBranch, to what the interface shows:
 * window and tray icons, banners, the about and splash images, the help page, the title and the
 * name of the single-instance mutex. Every property reads Config.AppBranch each time it is
 * accessed, and SetType writes it. A branch change therefore shows on the next read, while values
 * callers fetched earlier stay as they were. Each switch handles CalroTix on its own and lets
 * Printer fall into the default branch, so Printer and any other branch value get the same
 * resources.
 */
using System;
using FENROREX.Fiskalizator.Common;
using FENROREX.Fiskalizator.Properties;
using System.Drawing;
using System.Windows.Forms;

namespace FENROREX.Fiskalizator
{
    /// <summary>
    /// Klasa zmieniająca ustawienia interfejsu w czasie wykonywania programu
    /// </summary>
    public class ApplicationType
    {

        /// <summary>
        /// Czy to jest aplikacja calrotix?
        /// </summary>
        public static bool IsCalrotix
        {
            get { return Config.AppBranch == ApplicationBranch.CalroTix; }
        }

        /// <summary>
        /// Returns exactly the result of IsCalrotix, so the two flags are always true or false
        /// together.
        /// </summary>
        public static bool IsWfirma
        {
            get { return IsCalrotix; }
        }

        /// <summary>
        /// Czy to jest aplikacja drukarka?
        /// </summary>
        public static bool IsPrinter
        {
            get { return Config.AppBranch == ApplicationBranch.Printer; }
        }

        /// <summary>
        /// Ustawia typ aplikacji
        /// </summary>
        /// <param name="type"></param>
        public static void SetType(ApplicationBranch type)
        {
            // Writes the shared Config.AppBranch and caches nothing here, so every property in
            // this class follows the new value from its next read.
            Config.AppBranch = type;
        }

        /// <summary>
        /// Typ aplikacji
        /// </summary>
        public static ApplicationBranch Type
        {
            get { return Config.AppBranch; }
        }

        /// <summary>
        /// Nazwa aplikacji 
        /// </summary>
        public static string AppName
        {
            // Comes straight from Config.ApplicationTitle and is the same for every branch, unlike
            // the other properties.
            get { return Config.ApplicationTitle; }
        }

        /// <summary>
        /// Logo dla okien aplikacji
        /// </summary>
        public static Icon AppIcon
        {
            get 
            {
                Icon icon = null;
                switch (Config.AppBranch)
                {
                    case ApplicationBranch.CalroTix:
                        icon = Resources.calrotix;
                        break;

                    // The empty Printer label is stacked on default, so Printer gets the same icon
                    // as any branch value that is not listed.
                    case ApplicationBranch.Printer:

                    default:
                        icon = Resources.fenrorex;
                        break;
                }
                return icon;
            }
        }

        /// <summary>
        /// logo glowne
        /// </summary>
        public static Image BannerImage
        {
            get 
            {
                Image image = null;
                switch (Config.AppBranch)
                {
                    case ApplicationBranch.CalroTix:
                        image = Resources.wf_baner3;
                        break;

                    case ApplicationBranch.Printer:

                    default:
                        image = Resources.baner3;
                        break;
                }
                return image;
            }
        }

        /// <summary>
        /// Ikona do Tray
        /// </summary>
        public static Icon NotifyIcon
        {
            // Picks exactly the same resources as AppIcon; NotifyIconDisabled below is the
            // matching pair for the disabled state.
            get
            {
                Icon icon = null;
                switch (Config.AppBranch)
                {
                    case ApplicationBranch.CalroTix:
                        icon = Resources.calrotix;
                        break;

                    case ApplicationBranch.Printer:

                    default:
                        icon = Resources.fenrorex;
                        break;
                }
                return icon;
            }
        }

        /// <summary>
        /// Ikona do Tray
        /// </summary>
        public static Icon NotifyIconDisabled
        {
            get
            {
                Icon icon = null;
                // Same CalroTix-versus-default choice as NotifyIcon, between the two disabled
                // variants of those icons.
                switch (Config.AppBranch)
                {
                    case ApplicationBranch.CalroTix:
                        icon = Resources.calrotix_disabled;
                        break;

                    case ApplicationBranch.Printer:

                    default:
                        icon = Resources.fenrorex_disabled;
                        break;
                }
                return icon;
            }
        }

        /// <summary>
        /// Strona pomocy
        /// </summary>
        public static string HelpLink
        {
            get
            {
                string link = string.Empty;
                // Every branch value reaches an assignment, either the CalroTix page or the
                // default page shared by Printer and all others, so one of the two fixed addresses
                // is always returned.
                switch (Config.AppBranch)
                {
                    case ApplicationBranch.CalroTix:
                        link = "https://help.partner.example/-drukarka-fiskalna";
                        break;

                    case ApplicationBranch.Printer:

                    default:
                        link = "https://docs.vendor.example/pl/shop/printer/manual.phtml";
                        break;
                }
                return link;
            }
        }

        /// <summary>
        /// Logo CalroTix
        /// </summary>
        public static Image BannerBrand
        {
            get 
            {
                Image image = null;
                switch (Config.AppBranch)
                {
                    case ApplicationBranch.CalroTix:
                        image = Resources.brand_wf;
                        break;

                    case ApplicationBranch.Printer:

                    default:
                        // Only the CalroTix edition has a brand image; callers must handle null
                        // for every other branch.
                        image = null;
                        break;
                }
                return image;
            }
        }

        /// <summary>
        /// Nazwa muteksu dla weryfikacji czy nie jestesmy uruchomieni
        /// </summary>
        public static string MutexName
        {
            get 
            {
                string name = string.Empty;
                switch (Config.AppBranch)
                {
                    // CalroTix and the other branches get different mutex names, so a mutex held
                    // under one name does not match the other.
                    case ApplicationBranch.CalroTix:
                        name = "CalroTixFiskalizatorInstanceMutex";
                        break;

                    case ApplicationBranch.Printer:

                    default:
                        name = "PrinterInstanceMutex";
                        break;
                }
                return name;
            }
        }

        /// <summary>
        /// Logo o programie
        /// </summary>
        public static Image AboutImage
        {
            get
            {
                Image image = null;
                // Chooses between the CalroTix image and the default image for the about window,
                // the same way BannerImage does.
                switch (Config.AppBranch)
                {
                    case ApplicationBranch.CalroTix:
                        image = Resources.wf_main_baner; ;
                        break;

                    case ApplicationBranch.Printer:

                    default:
                        image = Resources.main_baner;
                        break;
                }
                return image;
            }
        }


        /// <summary>
        /// Ekran powitalny
        /// </summary>
        public static Image SplashScreen
        {
            get
            {
                Image image = null;
                // The splash image follows the same rule: a CalroTix-specific image, or the
                // default one for Printer and every other branch.
                switch (Config.AppBranch)
                {
                    case ApplicationBranch.CalroTix:
                        image = Resources.wf_splash_screen; ;
                        break;

                    case ApplicationBranch.Printer:

                    default:
                        image = Resources.splash_screen;
                        break;
                }
                return image;
            }
        }

    }
}
