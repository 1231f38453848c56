/*
 * Collects machine details through WMI queries (System.Management) and returns each as one flat
 * string, plus an extension that turns an enum value into its Description attribute text. Each
 * hardware getter opens a ManagementClass by class name, enumerates its instances and reduces them
 * to a single string. Every exception inside those getters is caught and replaced by a fixed
 * fallback string, so a WMI failure reaches callers only as that text.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Reflection;

namespace GoogleAnalysis.Shared
{
    internal static class AnalysisHelpers
    {
        public static string GetDescription(this DataServicesPlatform dsp)
        {
            string name = dsp.ToString();
            // An enum member is a public static field of its type, so the name from ToString()
            // finds the field that carries the attributes.
            FieldInfo fi = dsp.GetType().GetField(name);
            Object[] arrDesc = fi.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            // A member without a DescriptionAttribute falls back to its own name.
            if (arrDesc.Length == 0) return name;
            System.ComponentModel.DescriptionAttribute attribute = (System.ComponentModel.DescriptionAttribute)arrDesc[0];
            return attribute.Description;
        }

        public enum WindowsAPIKeys
        {
            Name,
            VideoProcessor,
            AdapterRAM,
            ScreenWidth, ScreenHeight, Version, Size, Capacity, NumberOfCores
        }

        /// <summary>
        /// GetOperatingSystem and GetComputerSystemProduct pass a member's ToString() to
        /// ManagementClass, so each member's spelling is used as the WMI class name.
        /// </summary>
        public enum WindowsAPIType
        {
            Win32_PhysicalMemory,
            Win32_Processor,
            win32_DiskDrive,
            Win32_ComputerSystemProduct,
            Win32_DesktopMonitor,
            Win32_VideoController,
            Win32_OperatingSystem
        }

        /// <summary>
        /// 获取设备网卡的Mac地址配置
        /// </summary>
        public static string MacAddress
        {
            get
            {
                try
                {
                    // This class returns one instance per adapter configuration, including ones
                    // with IP disabled.
                    ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                    ManagementObjectCollection moc = mc.GetInstances();

                    foreach (ManagementObject mo in moc)
                    {
                        // Only the first IP-enabled adapter in enumeration order supplies the
                        // address; if none is enabled the result is an empty string.
                        if ((bool)mo["IPEnabled"] == true)
                        {
                            return mo["MacAddress"].ToString();
                        }
                    }

                    return String.Empty;
                }
                catch
                {
                    // Any failure, including a null MacAddress value that makes ToString throw,
                    // yields this text instead of an exception.
                    return "unknown mac";
                }
            }
        }

        /// <summary>
        /// 获取操作系统
        /// </summary>
        /// <returns></returns>
        public static string GetOperatingSystem()
        {

            string osInfo = "未知";
            string caption = "";
            string osArchitecture = "";
            try
            {
                ManagementClass computerSys = new ManagementClass(WindowsAPIType.Win32_OperatingSystem.ToString());
                ManagementObjectCollection moc = computerSys.GetInstances();
                // If several instances come back, the last one's values win; with none, both stay
                // empty and the result is an empty string.
                foreach (ManagementObject mo in moc)
                {
                    caption = mo["Caption"].ToString();
                    osArchitecture = mo["OSArchitecture"].ToString();
                }
                // Caption and architecture are joined with no separator, e.g. "Windows 10 Pro" and
                // "64-bit" give "Windows 10 Pro64-bit".
                osInfo = caption + osArchitecture;
            }
            catch (System.Exception)
            {
                osInfo = "未知";
            }
            return osInfo;
        }

        /// <summary>
        /// 获取计算机硬件厂商和计算机名和型号
        /// </summary>
        /// <returns></returns>
        public static string GetComputerSystemProduct()
        {
            string computerSystemProduct = "未知";
            try
            {
                Dictionary<string, string> windowsAPIInstanceDic = new Dictionary<string, string>();
                ManagementClass computerSys = new ManagementClass(WindowsAPIType.Win32_ComputerSystemProduct.ToString());
                ManagementObjectCollection moc = computerSys.GetInstances();
                foreach (ManagementObject mo in moc)
                {

                    // The instance path lists the key properties as Key="value" pairs separated by
                    // commas, and those pairs are parsed here.
                    computerSystemProduct = mo.Path.ToString();
                    var keyValue = computerSystemProduct.Split(',');
                    foreach (var item in keyValue)
                    {
                        // A piece such as Vendor="Acme" becomes key Vendor and value "Acme" with
                        // its quotes kept; the first piece's key keeps the class-path prefix, and
                        // a repeated key throws into the catch.
                        windowsAPIInstanceDic.Add(item.Split('=')[0], item.Split('=')[1]);
                    }

                    // Only the first instance is parsed.
                    break;
                }
                // Vendor and Name are joined without a space and the quotes are stripped, e.g.
                // "Acme" and "X1" give AcmeX1; a missing key throws KeyNotFoundException and
                // yields the fallback.
                computerSystemProduct = (windowsAPIInstanceDic["Vendor"] + windowsAPIInstanceDic["Name"]).Replace("\"", "");
            }
            catch
            {

                computerSystemProduct = "未知";

            }
            return computerSystemProduct;
        }

    }
}
