/*
 * Turns a LogisticsCompany value into a carrier object, and builds one merged PDF of labels from
 * such an object. Each Create method switches on the value and builds a DLL path with GetFullPath.
 * It then asks AssemblyUtility.CreateInstance for a named type, typed as ILogistics4, ILogistics2
 * or ILogistics5. Many values share one assembly and type, and pass themselves or a server address
 * as extra arguments. GetLables takes an ILogistics5 built this way: it caches product images
 * first, asks for a save path, then merges every packet's label pages into the chosen file with
 * iTextSharp.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Collections.Generic;

using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Caching;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;

using iTextSharp.text;
using iTextSharp.text.pdf;


namespace JSON.GTA.LogisticsFactory
{
	/// <summary>
	/// Static and stateless: nothing is cached between calls, so every Create call builds a new
	/// carrier object and every GetLables call starts from scratch.
	/// </summary>
	public static class Factory
	{
		/// <summary>
		/// Resolves a carrier DLL inside the Logistics subfolder of AppUtility.ExecPath. For
		/// example, "JSON.GTA.Logistics.Qy6.dll" becomes ExecPath, then Logistics, then that file
		/// name, joined with the platform's separator. Every case in the three Create methods goes
		/// through here, so moving the folder only needs this line changed.
		/// </summary>
		private static string GetFullPath(string assemblyName)
		{
			return Path.Combine(AppUtility.ExecPath, "Logistics", assemblyName);
		}

		/// <summary>
		/// Returns the ILogistics4 view of a carrier. Only values listed here are accepted, even
		/// when the same assembly and type serve that value in CreateLogistics2 or
		/// CreateLogistics5. A value must be added to each method whose interface its callers
		/// request.
		/// </summary>
		public static ILogistics4 CreateLogistics4(LogisticsCompany logisticsCompany)
		{
			// Each case returns at once, so no case falls through to another. Several values
			// stacked on one body share that body's call exactly.
			switch (logisticsCompany)
			{
				case LogisticsCompany.Btdair:
					// No constructor arguments follow the type name, so this type is created with
					// only its path and full type name. The same path and type name are used for
					// this value in the other two Create methods.
					return AssemblyUtility.CreateInstance<ILogistics4>(GetFullPath("JSON.GTA.Logistics.Btdair.dll"), "JSON.GTA.Logistics.Btdair.BtdairLogistics");

                // Two labels share one body. The incoming value is passed after the type name so
                // that the shared type is told which carrier it is serving.
                case LogisticsCompany.AsendiaCn:
                case LogisticsCompany.GoodLoop:
                    return AssemblyUtility.CreateInstance<ILogistics4>(GetFullPath("JSON.GTA.Logistics.Qy6.dll"), "JSON.GTA.Logistics.Qy6.Qy6Logistics", logisticsCompany);

                // Same assembly, type and arguments as the case above. It is written as a separate
                // case, but it behaves exactly as if it were stacked with those labels.
                case LogisticsCompany.BLGHK_I:
                    return AssemblyUtility.CreateInstance<ILogistics4>(GetFullPath("JSON.GTA.Logistics.Qy6.dll"), "JSON.GTA.Logistics.Qy6.Qy6Logistics", logisticsCompany);

                // Another value routed to the shared Qy6 type with itself as the argument. This
                // value also appears in the Qy6 group of the other two Create methods.
                case LogisticsCompany.MailChil:
                    return AssemblyUtility.CreateInstance<ILogistics4>(GetFullPath("JSON.GTA.Logistics.Qy6.dll"), "JSON.GTA.Logistics.Qy6.Qy6Logistics", logisticsCompany);

                // Identical call to the other Qy6 cases; the only thing that differs is the enum
                // value carried into the constructor.
                case LogisticsCompany.GlobalRoyal:
                    return AssemblyUtility.CreateInstance<ILogistics4>(GetFullPath("JSON.GTA.Logistics.Qy6.dll"), "JSON.GTA.Logistics.Qy6.Qy6Logistics", logisticsCompany);

                // Two more values stacked on the shared Qy6 call. Both also belong to the larger
                // Qy6 group in CreateLogistics2 and CreateLogistics5.
                case LogisticsCompany.Ribon:
                case LogisticsCompany.STDY:
                    return AssemblyUtility.CreateInstance<ILogistics4>(GetFullPath("JSON.GTA.Logistics.Qy6.dll"), "JSON.GTA.Logistics.Qy6.Qy6Logistics", logisticsCompany);

                // Passes a fixed company value plus the result of LogisticsServer.GetUri for a
                // combined address string. The string holds two base addresses joined by a hyphen.
                // Changing the server here does not change the same carrier in other methods.
                case LogisticsCompany.Hualei:
                    return AssemblyUtility.CreateInstance<ILogistics4>(GetFullPath("JSON.GTA.Logistics.HualeiSystem.dll"), "JSON.GTA.Logistics.HualeiSystem.HualeiSystemLogistics",LogisticsCompany.Hualei,LogisticsServer.GetUri("http://120.76.153.38:8082-http://120.76.153.38"));
                // Creates the Emmis2 type with a fixed company value and a false flag as
                // constructor arguments. The next case uses the same type and flag with a
                // different company.
                case LogisticsCompany.Hitek:
                    return AssemblyUtility.CreateInstance<ILogistics4>(GetFullPath("JSON.GTA.Logistics.Emmis2.dll"), "JSON.GTA.Logistics.Emmis2.EmmisLogistics",LogisticsCompany.Hitek,false);
               // Same assembly, type and flag as the case above. Only the company argument
               // differs, so the two carriers share one implementation.
               case LogisticsCompany.Emmis:
                    return AssemblyUtility.CreateInstance<ILogistics4>(GetFullPath("JSON.GTA.Logistics.Emmis2.dll"), "JSON.GTA.Logistics.Emmis2.EmmisLogistics",LogisticsCompany.Emmis,false);

                // Uses the same address-taking type as the earlier case that passes
                // LogisticsServer.GetUri output. Here the company and the address pair are
                // different, and the created object has no other means of knowing which carrier it
                // serves.
                case LogisticsCompany.OceanBridge:
                    return AssemblyUtility.CreateInstance<ILogistics4>(GetFullPath("JSON.GTA.Logistics.HualeiSystem.dll"), "JSON.GTA.Logistics.HualeiSystem.HualeiSystemLogistics", LogisticsCompany.OceanBridge, LogisticsServer.GetUri("http://120.24.176.176:8082-http://120.24.176.176:80"));

                // The same combined address string is repeated for this value in CreateLogistics2
                // and CreateLogistics5. When the server moves, all three copies need the same
                // edit.
                case LogisticsCompany.GlobalFastExpress:
                    return AssemblyUtility.CreateInstance<ILogistics4>(GetFullPath("JSON.GTA.Logistics.HualeiSystem.dll"), "JSON.GTA.Logistics.HualeiSystem.HualeiSystemLogistics", LogisticsCompany.GlobalFastExpress, LogisticsServer.GetUri("http://123.207.108.40:8082-http://123.207.108.40:80"));
                // Another carrier on the shared address-taking type. It has its own address pair
                // and is listed only in this method and in the Qy6 groups of the others.
                case LogisticsCompany.SDNingJian:
                    return AssemblyUtility.CreateInstance<ILogistics4>(GetFullPath("JSON.GTA.Logistics.HualeiSystem.dll"), "JSON.GTA.Logistics.HualeiSystem.HualeiSystemLogistics", LogisticsCompany.SDNingJian, LogisticsServer.GetUri("http://112.124.118.93:8082-http://112.124.118.93:80"));
                // No extra arguments. The same assembly and type are returned for this value by
                // CreateLogistics2 and CreateLogistics5, each typed as that method's interface.
                case LogisticsCompany.SFC:
					return AssemblyUtility.CreateInstance<ILogistics4>(GetFullPath("JSON.GTA.Logistics.SFC.dll"), "JSON.GTA.Logistics.SFC.SFCLogistics");
                // Same path and type as this value's cases in CreateLogistics2 and
                // CreateLogistics5.
                case LogisticsCompany.YunExpress:
                    return AssemblyUtility.CreateInstance<ILogistics4>(GetFullPath("JSON.GTA.Logistics.YunExpress.dll"), "JSON.GTA.Logistics.YunExpress.YunExpressLogistics");

                // This value loads a different assembly here than in CreateLogistics2 and
                // CreateLogistics5, which both send it to the grouped type with the company
                // argument. The class a caller gets depends on which Create method it calls.
                case LogisticsCompany.EUB:
                    return AssemblyUtility.CreateInstance<ILogistics4>(GetFullPath("JSON.GTA.Logistics.Fenbevan2.dll"), "JSON.GTA.Logistics.Fenbevan2.FenbevanLogistics");
                // The braces only open a block scope. The body returns like every other case.
                case LogisticsCompany.ShuangXiang:
                    {
                        return AssemblyUtility.CreateInstance<ILogistics4>(GetFullPath("JSON.GTA.Logistics.ShuangXiang.dll"), "JSON.GTA.Logistics.ShuangXiang.ShuangXiangLogistics");
                    }
                // Same assembly and type as this value's cases in the other two methods, with no
                // extra arguments.
                case LogisticsCompany.XiaPu:
                    return AssemblyUtility.CreateInstance<ILogistics4>(GetFullPath("JSON.GTA.Logistics.XiaPu.dll"), "JSON.GTA.Logistics.XiaPu.XiaPuLogistics");
                // Another Qy6 case passing the incoming value. It is equivalent to stacking this
                // label with the earlier Qy6 labels.
                case LogisticsCompany.Emslhj:
                    return AssemblyUtility.CreateInstance<ILogistics4>(GetFullPath("JSON.GTA.Logistics.Qy6.dll"), "JSON.GTA.Logistics.Qy6.Qy6Logistics", logisticsCompany);

                // Created without arguments; the same call is used for this value in
                // CreateLogistics2 and CreateLogistics5.
                case LogisticsCompany.ChuKou:
                    return AssemblyUtility.CreateInstance<ILogistics4>(GetFullPath("JSON.GTA.Logistics.ChuKou1.dll"), "JSON.GTA.Logistics.ChuKou1.ChuKou1Logistics");

                // The type name does not repeat the assembly's last name segment. Both strings
                // must match what the DLL contains, and they are used unchanged in the other two
                // methods.
                case LogisticsCompany.Yanwen:
                    return AssemblyUtility.CreateInstance<ILogistics4>(GetFullPath("JSON.GTA.Logistics.Yanwen.dll"), "JSON.GTA.Logistics.Yanwen.YwLogistics");
				// Passes the incoming value to the type. In CreateLogistics2 several other values
				// share this same type through its grouped case.
				case LogisticsCompany.BeiE:
					return AssemblyUtility.CreateInstance<ILogistics4>(GetFullPath("JSON.GTA.Logistics.BeiE.dll"), "JSON.GTA.Logistics.BeiE.BeiELogistics", logisticsCompany);
				// Any value not listed ends here with a plain Exception whose Chinese message says
				// no component matches the carrier. Callers can only tell this failure apart by
				// its message, not by its exception type.
				default:
					throw new Exception("无法找到当前物流对应的组件");
			}
		}

		/// <summary>
		/// Returns the ILogistics2 view and covers the largest set of values of the three Create
		/// methods. The optional cdekJoin defaults to an empty string and is read by only one case;
		/// every other case ignores it.
		/// </summary>
		public static ILogistics2 CreateLogistics2(LogisticsCompany logisticsCompany,string cdekJoin = "")
		{
			switch (logisticsCompany)
			{
				// The only case that forwards cdekJoin. Callers that omit it pass an empty string
				// to the constructor, together with a fixed company value.
				case LogisticsCompany.Cdek:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.CDEKSystem.dll"), "JSON.GTA.Logistics.CDEKSystem.CDEKSystemLogistics", LogisticsCompany.Cdek, cdekJoin);
                // Passes a fixed company value rather than the switch variable; the result is the
                // same because this case has only one label.
                case LogisticsCompany.GZSS:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.GZSS.dll"), "JSON.GTA.Logistics.GZSS.GZSSLogistics", LogisticsCompany.GZSS);
				// The type name inside this assembly does not follow the assembly name. It is
				// created without arguments.
				case LogisticsCompany.YDQQ:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.YDQQ.dll"), "JSON.GTA.Logistics.YDQQ.YwLogistics");
				// The assembly name and the enum value differ. The incoming value is forwarded so
				// the type knows which carrier it serves.
				case LogisticsCompany.XNTD:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.QCGJ.dll"), "JSON.GTA.Logistics.QCGJ.QCGJLogistics", logisticsCompany);


				// Sixteen values share this type, each passing itself. The matching group in
				// CreateLogistics5 lists only ten of them, so the other six are accepted here but
				// rejected there with ArgumentOutOfRangeException.
				case LogisticsCompany.EUB:
				case LogisticsCompany.Ydyh:
				case LogisticsCompany.Emmis:
				case LogisticsCompany.Oceanus:
				case LogisticsCompany.Cas:
				case LogisticsCompany.YiweiSZ:
				case LogisticsCompany.Ydbk:
				case LogisticsCompany.Hitek:
				case LogisticsCompany.QianShou:
				case LogisticsCompany.Zhufu:
				case LogisticsCompany.Arkmedia:
				case LogisticsCompany.Aei:
				case LogisticsCompany.TianmiaoSZ:
				case LogisticsCompany.QtYanming:
				case LogisticsCompany.SFCHouston:
				case LogisticsCompany.AmazonYAnMing:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.NingboXuri.dll"),
																	   "JSON.GTA.Logistics.NingboXuri.NingboXuriLogistics",
																	   logisticsCompany);

				// Single-value cases from here on mostly create their type with no arguments. Each
				// case is independent, so the order of cases does not affect which one is chosen.
				case LogisticsCompany.WeDo:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.WeDo.dll"), "JSON.GTA.Logistics.WeDo.WeDoLogistics");
				case LogisticsCompany.Veltarix:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Veltarix.dll"), "JSON.GTA.Logistics.Veltarix.VeltarixLogistics");
				case LogisticsCompany.SoldaLio:
					// The type name here is the bare last segment of the namespace, with no
					// Logistics suffix. It has to match the class name inside the DLL exactly.
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.SoldaLio.dll"), "JSON.GTA.Logistics.SoldaLio.SoldaLio");

				// Same path and type as this value's cases in CreateLogistics4 and
				// CreateLogistics5.
				case LogisticsCompany.Btdair:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Btdair.dll"), "JSON.GTA.Logistics.Btdair.BtdairLogistics");
				// Loads the older Emmis assembly, not Emmis2. It passes the incoming value and a
				// server taken from LogisticsServer.GetUri with a single address.
				case LogisticsCompany.USPS:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Emmis.dll"), "JSON.GTA.Logistics.Emmis.EmmisLogistics",
																	   logisticsCompany, LogisticsServer.GetUri("http://116.204.11.149:8080"));
				// Same type as the case above, but the address is passed as a raw string without
				// going through LogisticsServer.GetUri. A display text is added as a fourth
				// argument: an HTML anchor followed by Chinese service text.
				case LogisticsCompany.Dwz56Hk:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Emmis.dll"), "JSON.GTA.Logistics.Emmis.EmmisLogistics",
																	   logisticsCompany, "http://open.dwz56.com", "<a href='http://www.dwz56.com/'>递五洲</a>-新加坡,香港及中邮小包等跨境电商专属服务商");
                // Combines both styles: an address from LogisticsServer.GetUri and an HTML display
                // text. So the type is created with three arguments after the type name.
                case LogisticsCompany.HkEslink88:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Emmis.dll"), "JSON.GTA.Logistics.Emmis.EmmisLogistics",
                                                                       logisticsCompany, LogisticsServer.GetUri("http://222.187.220.184:10086"), "<a href='http://www.eslink88.com/'>易时联</a>-TOLL小包，荷邮小包、澳邮小包、电商仓储");
                // Loads the Ems type with the incoming value and an address resolved through
                // LogisticsServer.GetUri.
                case LogisticsCompany.Bgn:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Ems.dll"), "JSON.GTA.Logistics.Ems.EmsLogistics",
																		logisticsCompany, LogisticsServer.GetUri("http://121.37.63.182"));
				// Same Ems type, but its address is a plain string passed without
				// LogisticsServer.GetUri.
				case LogisticsCompany.HhExpress:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Ems.dll"), "JSON.GTA.Logistics.Ems.EmsLogistics",
																		logisticsCompany, "http://www.hh-exp.com");
				// Also returned by CreateLogistics5 with the same path and type.
				case LogisticsCompany.Hhex:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.HHExpNew.dll"), "JSON.GTA.Logistics.HHExpNew.HHExpNewLogistics");
				case LogisticsCompany.BaoShunLogistics:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Selberia.dll"), "JSON.GTA.Logistics.Selberia.SelberiaLogistics");
				case LogisticsCompany.Szanjhy:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.NewSelberia.dll"), "JSON.GTA.Logistics.NewSelberia.NewSelberiaLogistics");
				case LogisticsCompany.Izi:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.GYYT.dll"), "JSON.GTA.Logistics.GYYT.GYYTLogistics");
				// The value name and the assembly name share no prefix; the mapping exists only in
				// this line.
				case LogisticsCompany.HualeiFenlanor:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Fenlanor.dll"), "JSON.GTA.Logistics.Fenlanor.FenlanorLogistics");
				case LogisticsCompany.Ylexp:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.ylexp.dll"), "JSON.GTA.Logistics.ylexp.ylexpLogistics");
                // Its own assembly, separate from the one loaded for the value just above, even
                // though the names are alike.
                case LogisticsCompany.ylexpEUB:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.ylexpEUB.dll"), "JSON.GTA.Logistics.ylexpEUB.ylexpEUBLogistics");
                // The same path and type are returned by CreateLogistics5 for this value.
                case LogisticsCompany.EUB_PUS:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Fenbevan2EUB.dll"), "JSON.GTA.Logistics.Fenbevan2EUB.FenbevanLogistics");  
				// The file name and type name use lower case, while the next case's names use
				// different casing. Each string has to match its own DLL.
				case LogisticsCompany.HJF1220:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.hjf1220hz.dll"),
                        "JSON.GTA.Logistics.hjf1220hz.hjf1220hzLogistics");
				case LogisticsCompany.Hjft:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Hjf1220hzEUB.dll"),
						"JSON.GTA.Logistics.Hjf1220hzEUB.Hjf1220hzLogistics");
				case LogisticsCompany.Ohqly:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Ohqly.dll"), "JSON.GTA.Logistics.Ohqly.OhqlyLogistics");
                // Passes the incoming value. The same call is repeated for this value in
                // CreateLogistics5.
                case LogisticsCompany.CneXps:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Cnexps.dll"), "JSON.GTA.Logistics.Cnexps.CneLogistics", logisticsCompany);
                // This value and the similarly named value a few cases below load different
                // assemblies. The type here is named simply Logistics, so a rename has to keep
                // both strings in step.
                case LogisticsCompany.FourPxOverseasNEW29:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.FourPXOverseasNEW.dll"), "JSON.GTA.Logistics.FourPXOverseasNEW.Logistics", logisticsCompany);
                // Another type named simply Logistics, in its own namespace. CreateLogistics5
                // returns the same path and type for this value.
                case LogisticsCompany.FourPxGs:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.FourPXNew.dll"), "JSON.GTA.Logistics.FourPXNew.Logistics");

				case LogisticsCompany.FourPx:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.FourPX.dll"), "JSON.GTA.Logistics.FourPX.FourPXLogistics");
                // Routes to a different assembly from the similar value above, with no constructor
                // arguments.
                case LogisticsCompany.FourPxOverseasNEW:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.FourPXOverseas.dll"), "JSON.GTA.Logistics.FourPXOverseas.FourPXOverseasLogistics");
				// This case and the next one make the same call with the incoming value. Listing
				// them separately gives the same behaviour as stacking the labels.
				case LogisticsCompany.Ralvivan:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Ralvivan.dll"), "JSON.GTA.Logistics.Ralvivan.RalvivanLogistics",
						logisticsCompany);
				case LogisticsCompany.RedLine:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Ralvivan.dll"), "JSON.GTA.Logistics.Ralvivan.RalvivanLogistics",
						logisticsCompany);
				// Same type as this value's cases in CreateLogistics4 and CreateLogistics5.
				case LogisticsCompany.Yanwen:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Yanwen.dll"), "JSON.GTA.Logistics.Yanwen.YwLogistics");
				case LogisticsCompany.EPacket:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.ePacket.dll"), "JSON.GTA.Logistics.ePacket.EPacketLogistics");
                case LogisticsCompany.ChinaPostInformation:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.ChinaPostInformation.dll"), "JSON.GTA.Logistics.ChinaPostInformation.ChinaPostInformationLogistics");
                case LogisticsCompany.GuangzhouPost:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.ChinaPostGuangzhou.dll"), "JSON.GTA.Logistics.ChinaPostGuangzhou.ChinaPostGuangzhouLogistics");

				case LogisticsCompany.Flytexpress:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Flytexpress.dll"), "JSON.GTA.Logistics.Flytexpress.FlytexpressLogistics");

				// These closely named values each load their own assembly. Three of them use a
				// type named SFLogistics in different namespaces, so the namespace alone tells
				// them apart.
				case LogisticsCompany.SF:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.SFExpress.dll"), "JSON.GTA.Logistics.SFExpress.SFLogistics");
                case LogisticsCompany.SFTHui:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.SFTHui.dll"), "JSON.GTA.Logistics.SFTHui.SFLogistics");
                case LogisticsCompany.SFHHL:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.SFHLExpressIBS.dll"), "JSON.GTA.Logistics.SFHLExpressIBS.SFLogistics");
                // A separate assembly and type, not one of the SFLogistics types above.
                case LogisticsCompany.SFExpressWeight:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.SFExpressWeight.dll"), "JSON.GTA.Logistics.SFExpressWeight.SFExpressWeightLogistics");

				case LogisticsCompany.ALSATOR:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Alsator.dll"), "JSON.GTA.Logistics.Alsator.AlsatorLogistics");

				case LogisticsCompany.E56:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.E56.dll"), "JSON.GTA.Logistics.E56.E56Logistics");

				// Another SFLogistics type, this time in yet another assembly. CreateLogistics5
				// keeps the same mapping.
				case LogisticsCompany.SFHHL_LMX:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.SFHLExpress.dll"), "JSON.GTA.Logistics.SFHLExpress.SFLogistics");

				case LogisticsCompany.XYAX:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.XytPost.dll"), "JSON.GTA.Logistics.XytPost.XytLogistics");

				case LogisticsCompany.LedXB:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Ledi.dll"), "JSON.GTA.Logistics.Ledi.LediLogistics");

				// Same type as in CreateLogistics4 and CreateLogistics5.
				case LogisticsCompany.YunExpress:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.YunExpress.dll"), "JSON.GTA.Logistics.YunExpress.YunExpressLogistics");
				case LogisticsCompany.CalraNo:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.CalraNo.dll"), "JSON.GTA.Logistics.CalraNo.CalraNoLogistics");
				case LogisticsCompany.MXE56:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Mxe56.dll"), "JSON.GTA.Logistics.Mxe56.Mxe56Logistics");

				case LogisticsCompany.AmeExpress:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Amexpress.dll"), "JSON.GTA.Logistics.Amexpress.AmexpressLogistics");
                case LogisticsCompany.WHT:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Whtexpress.dll"), "JSON.GTA.Logistics.Whtexpress.WhtexpressLogistics");

				case LogisticsCompany.ZalroRia:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Zalroria.dll"), "JSON.GTA.Logistics.Zalroria.ZalroriaLogistics");
				case LogisticsCompany.SmartParcel:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.SmartParcel.dll"), "JSON.GTA.Logistics.SmartParcel.SmartParcelLogistics");
				case LogisticsCompany.ExpresssnsCn:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Expresssns.dll"), "JSON.GTA.Logistics.Expresssns.ExpresssnsLogistics");
				case LogisticsCompany.EcShipper:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Ecshipper.dll"), "JSON.GTA.Logistics.Ecshipper.EcshipperLogistics");


				// The largest group: every label here passes itself to the shared Qy6 type.
				// CreateLogistics5 repeats most of the list but leaves out Zyms, ER, Sgxd,
				// XuchangPost, Idada and Tipl, so those fail there.
				case LogisticsCompany.BLGHK_I:
				case LogisticsCompany.STQQ:
				case LogisticsCompany.Hualei:
				case LogisticsCompany.LC56:
				case LogisticsCompany.CDPC:
				case LogisticsCompany.OceanBridge:
				case LogisticsCompany.SDNingJian:
				case LogisticsCompany.Prolog:
				case LogisticsCompany.AsendiaCn:
				case LogisticsCompany.GoodLoop:
				case LogisticsCompany.GlobalRoyal:
				case LogisticsCompany.Ribon:
				case LogisticsCompany.STDY:
				case LogisticsCompany.Emslhj:
				case LogisticsCompany.MailChil:
				case LogisticsCompany.Zyms:
				case LogisticsCompany.ER:
				case LogisticsCompany.ersanggo:
				case LogisticsCompany.CDREETN:
				case LogisticsCompany.ersan:
				case LogisticsCompany.ZTE:
				case LogisticsCompany.Kcwl:
				case LogisticsCompany.Lixu:
				case LogisticsCompany.Zhuoyue:
				case LogisticsCompany.Korestar:
				case LogisticsCompany.Transsion:
				case LogisticsCompany.Huiwin:
				case LogisticsCompany.Wanbai:
				case LogisticsCompany.Radar:
				case LogisticsCompany.Large:
				case LogisticsCompany.CNH:
				case LogisticsCompany.BTaoThreeGlobal:
				case LogisticsCompany.Greentown:
				case LogisticsCompany.CNE:
				case LogisticsCompany.CNROCK:
				case LogisticsCompany.Tintun:
				case LogisticsCompany.HXG:
				case LogisticsCompany.Songda:
				case LogisticsCompany.Shengxianda:
                case LogisticsCompany.Shengrun:
                case LogisticsCompany.Tongxinda:
                case LogisticsCompany.Tongxindabk:
                case LogisticsCompany.STAR:
				case LogisticsCompany.DragonSky:
				case LogisticsCompany.WAPEX:
				case LogisticsCompany.EmmisLkh:
				case LogisticsCompany.CNEX:
				case LogisticsCompany.Ebaimail:
				case LogisticsCompany.Asiamap:
				case LogisticsCompany.Eyoubao:
				case LogisticsCompany.Yunnex:
				case LogisticsCompany.SFCShanwei:
				case LogisticsCompany.JR56:
				case LogisticsCompany.Shuangxiang:
				case LogisticsCompany.Sgxd:
				case LogisticsCompany.Globtc:
				case LogisticsCompany.FastCN:
				case LogisticsCompany.AliWEHK:
				case LogisticsCompany.Rapid356:
				case LogisticsCompany.WinitQpost:
				case LogisticsCompany.Gjbsd:
				case LogisticsCompany.Lhre:
				case LogisticsCompany.OhqlyYiweiEms:
				case LogisticsCompany.OhqlyHHEms:
				case LogisticsCompany.Hualeis:
				case LogisticsCompany.Qiyuan:
				case LogisticsCompany.Xinpinhui:
				case LogisticsCompany.JYSD:
				case LogisticsCompany.JiepaiMyle:
				case LogisticsCompany.Emmsios:
				case LogisticsCompany.Tuoxinda:
				case LogisticsCompany.Transrush:
				case LogisticsCompany.Yqs:
				case LogisticsCompany.Topease:
				case LogisticsCompany.Hhex2016:
				case LogisticsCompany.AnHonTaiMing:
				case LogisticsCompany.Itdex:
				case LogisticsCompany.EYOU:
				case LogisticsCompany.Skypostal:
				case LogisticsCompany.XuchangPost:
				case LogisticsCompany.Idada:
				case LogisticsCompany.Tipl:
					// One call serves every label above. Adding a carrier to this type usually
					// means adding one label here and, if needed, in the other two methods.
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Qy6.dll"), "JSON.GTA.Logistics.Qy6.Qy6Logistics", logisticsCompany);

				case LogisticsCompany.Dordara:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Dordara.dll"), "JSON.GTA.Logistics.Dordara.DordaraLogistics");
				case LogisticsCompany.EtsExpress:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.EtsExpress.dll"), "JSON.GTA.Logistics.EtsExpress.EtsExpressLogistics");

				// Two values share this type and pass themselves. Neither is listed in
				// CreateLogistics5.
				case LogisticsCompany.Iceich:
				case LogisticsCompany.CzsIceich:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.X5System.dll"), "JSON.GTA.Logistics.X5System.X5SystemLogistics",
                        logisticsCompany);

                case LogisticsCompany.HYEXP:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Sunyou.dll"), "JSON.GTA.Logistics.Sunyou.SunyouLogistics");

				case LogisticsCompany.QysEms:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Quancheng.dll"),
						"JSON.GTA.Logistics.Quancheng.QuanchengLogistics");

				case LogisticsCompany.EShun:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.EShun.dll"),
						"JSON.GTA.Logistics.EShun.EShunLogistics");
				case LogisticsCompany.WJOverSeas:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.WangJiOverseas.dll"),
						"JSON.GTA.Logistics.WangJiOverseas.WangJiOverseasLogistics");
				case LogisticsCompany.YongWang:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.ywbb.dll"),
						"JSON.GTA.Logistics.ywbb.YwbbLogistics");
				case LogisticsCompany.Obreza:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Obreza.dll"), "JSON.GTA.Logistics.Obreza.ObrezaLogistics");
				case LogisticsCompany.Fooing:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Fooing.dll"), "JSON.GTA.Logistics.Fooing.FooingLogistics");
				case LogisticsCompany.ChuKou:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.ChuKou1.dll"), "JSON.GTA.Logistics.ChuKou1.ChuKou1Logistics");
				// Two values share this type, each forwarding itself as the argument.
				case LogisticsCompany.DianXiong:
				case LogisticsCompany.Qtzg:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.EbayCL.dll"), "JSON.GTA.Logistics.EbayCL.EbayCLLogistics",
																	   logisticsCompany);
				case LogisticsCompany.JH852:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.JH852ex.dll"), "JSON.GTA.Logistics.JH852ex.JH852exLogistics");
				case LogisticsCompany.Bsd:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.GardeVia.dll"), "JSON.GTA.Logistics.GardeVia.GardeViaLogistics");
				case LogisticsCompany.Evlenor:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.EVLENOR.dll"), "JSON.GTA.Logistics.EVLENOR.EVLENORLogistics");

				case LogisticsCompany.Zex:
					// The same assembly and type are returned for this value by CreateLogistics5.
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.LorvaTia.dll"),
						"JSON.GTA.Logistics.LorvaTia.LorvaTiaLogistics");

				case LogisticsCompany.WishMail:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.WishMail.dll"),
						"JSON.GTA.Logistics.WishMail.WishMailLogistics");
				case LogisticsCompany.ETG:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Etg56.dll"), "JSON.GTA.Logistics.Etg56.Etg56Logistics");
				case LogisticsCompany.Bdt:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Bdt.dll"), "JSON.GTA.Logistics.Bdt.BdtLogistics");

				case LogisticsCompany.SZYYS:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Szyys.dll"), "JSON.GTA.Logistics.Szyys.SzyysLogistics");
				case LogisticsCompany.Seko:
					// The file name contains a hyphen, while the namespace uses an underscore in
					// the same place. Both forms are needed, one for the path and one for the type
					// name.
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.HY-express.dll"), "JSON.GTA.Logistics.HY_express.HYLogistics");
				case LogisticsCompany.SFC:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.SFC.dll"), "JSON.GTA.Logistics.SFC.SFCLogistics");
				case LogisticsCompany.OPS:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Opssz.dll"), "JSON.GTA.Logistics.Opssz.OpsszLogistics");

				case LogisticsCompany.AISENG:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.AISENG.dll"), "JSON.GTA.Logistics.AISENG.AISENGLogistics");

				case LogisticsCompany.OMEC:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.ShuiHu.dll"), "JSON.GTA.Logistics.ShuiHu.ShuiHuLogistics");

				case LogisticsCompany.Ennde:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Ennde.dll"), "JSON.GTA.Logistics.Ennde.EnndeLogistics");

				case LogisticsCompany.SongSkFy:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Ssill.dll"), "JSON.GTA.Logistics.Ssill.SsillLogistics");
				case LogisticsCompany.HangDe:
					// Passes a host and port string with no scheme, followed by a Chinese display
					// name. This string does not go through LogisticsServer.GetUri.
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.HangDe.dll"), "JSON.GTA.Logistics.HangDe.InletLogistics","120.25.241.67:8082", "航德物流");
				case LogisticsCompany.JWEqt:
                    // Passes a false flag, a display name and a bare host name. CreateLogistics5
                    // makes the identical call for this value.
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.JWEqt.dll"), "JSON.GTA.Logistics.JWEqt.MainLogistics",false, "捷网俄全通", "api.j-net.cn");
				case LogisticsCompany.JWEqtHWC:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.JWEqtHWC.dll"), "JSON.GTA.Logistics.JWEqtHWC.JWEqtHWCLogistics",logisticsCompany);
                // Three values share this type, each passing itself so the shared code can tell
                // them apart.
                case LogisticsCompany.EktZhiliu:
				case LogisticsCompany.EktYongjia:
				case LogisticsCompany.EktZhiliu56:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.EKT.dll"), "JSON.GTA.Logistics.EKT.MainLogistics",logisticsCompany);
				case LogisticsCompany.Express139:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Express139.dll"),
						"JSON.GTA.Logistics.Express139.Express139Logistics");
				case LogisticsCompany.QFH:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.QFH.dll"), "JSON.GTA.Logistics.QFH.QFHLogistics");
				// Nine values share this type and pass themselves. None of them appears in the
				// other two Create methods.
				case LogisticsCompany.LcTky:
				case LogisticsCompany.RuibeiHcx:
				case LogisticsCompany.JhconceptHwsh:
				case LogisticsCompany.LinChuEms:
				case LogisticsCompany.Valtenex:
				case LogisticsCompany.HbIceich:
				case LogisticsCompany.ZhenDaKt:
				case LogisticsCompany.FucangTky:
				case LogisticsCompany.ZzhdgEms:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.YiwuTenghai.dll"),
						"JSON.GTA.Logistics.YiwuTenghai.TenghaiLogistics",logisticsCompany);
				
				// Same type as the Emmis2 cases in CreateLogistics4. It passes a fixed company
				// value and a false flag.
				case LogisticsCompany.IEMS:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Emmis2.dll"), "JSON.GTA.Logistics.Emmis2.EmmisLogistics",LogisticsCompany.IEMS,false);
				// Uses the same assembly and type as the case above. It passes IEMS as the company
				// rather than its own value, and true as the flag, so it differs from that case
				// only by the flag.
				case LogisticsCompany.HKDHL:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Emmis2.dll"), "JSON.GTA.Logistics.Emmis2.EmmisLogistics",
						LogisticsCompany.IEMS, true);

				// The address pair goes through LogisticsServer.GetUri. The identical string
				// appears in CreateLogistics5, so changing it means editing both places.
				case LogisticsCompany.QqpostEms:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.HualeiSystem.dll"), "JSON.GTA.Logistics.HualeiSystem.HualeiSystemLogistics",
						LogisticsCompany.QqpostEms, LogisticsServer.GetUri("http://120.24.155.2:8082-http://120.24.155.2:80"));
                // Same address string as this value's cases in CreateLogistics4 and
                // CreateLogistics5.
                case LogisticsCompany.GlobalFastExpress:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.HualeiSystem.dll"), "JSON.GTA.Logistics.HualeiSystem.HualeiSystemLogistics",
                        LogisticsCompany.GlobalFastExpress, LogisticsServer.GetUri("http://123.207.108.40:8082-http://123.207.108.40:80"));
				// Its own address pair, repeated unchanged in CreateLogistics5.
				case LogisticsCompany.StandardExpress:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.HualeiSystem.dll"), "JSON.GTA.Logistics.HualeiSystem.HualeiSystemLogistics",
						LogisticsCompany.StandardExpress, LogisticsServer.GetUri("http://139.196.7.201:8082-http://139.196.7.201:80"));
				// The second address in this pair has no port, unlike some cases above. The string
				// is passed through LogisticsServer.GetUri as written and is repeated in
				// CreateLogistics5.
				case LogisticsCompany.Hytt:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.HualeiSystem.dll"), "JSON.GTA.Logistics.HualeiSystem.HualeiSystemLogistics",
						LogisticsCompany.Hytt, LogisticsServer.GetUri("http://120.77.52.53:8082-http://120.77.52.53"));

				// Another address-taking case, repeated with the same string in CreateLogistics5.
				case LogisticsCompany.JSBST:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.HualeiSystem.dll"), "JSON.GTA.Logistics.HualeiSystem.HualeiSystemLogistics",
						LogisticsCompany.JSBST, LogisticsServer.GetUri("http://120.77.85.1:8082-http://120.77.85.1"));


				case LogisticsCompany.SZGWDE:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.WukelanZhuanxian.dll"),
						"JSON.GTA.Logistics.WukelanZhuanxian.WukelanZhuanxianLogistics");

				case LogisticsCompany.Ecexpress:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.EcExpress.dll"),
						"JSON.GTA.Logistics.EcExpress.EcExpressLogistics");
				case LogisticsCompany.Ykgh2016:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.YKGH.dll"),
						"JSON.GTA.Logistics.YKGH.YKGHLogistics");

				// Thirteen values share this type and pass themselves. None is listed in
				// CreateLogistics5.
				case LogisticsCompany.Kys:
				case LogisticsCompany.YwaKys:
				case LogisticsCompany.Chinpost:
				case LogisticsCompany.Dstyr:
                case LogisticsCompany.ZLYSouthSmail:
                case LogisticsCompany.ZLYNorthSmail:
				case LogisticsCompany.Commercial:
                case LogisticsCompany.XJEMSA:
                case LogisticsCompany.Tmzx:
                case LogisticsCompany.BeiDingdeng:
               case LogisticsCompany.Aiem:
				case LogisticsCompany.BJEMSE:
				case LogisticsCompany.BJEMSEUB:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Imlb2c.dll"), "JSON.GTA.Logistics.Imlb2c.Imlb2cLogistics", logisticsCompany);

			    // Three values share this type. Only YywEMS also appears in CreateLogistics5, with
			    // the same call.
			    case LogisticsCompany.Kys2016:
				case LogisticsCompany.CHCZEXPords:
				case LogisticsCompany.YywEMS:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.ImlYc.dll"), "JSON.GTA.Logistics.ImlYc.ImlYcLogistics",
						logisticsCompany);
				case LogisticsCompany.Equick:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Equick.dll"), "JSON.GTA.Logistics.Equick.EquickLogistics");
				case LogisticsCompany.OneWorld:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.OneWorld.dll"), "JSON.GTA.Logistics.OneWorld.OneWorldLogistics");
				case LogisticsCompany.YunTu:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.YunTu.dll"), "JSON.GTA.Logistics.YunTu.YunTuLogistics");
				case LogisticsCompany.Winit:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.Winit.dll"), "JSON.GTA.Logistics.Winit.WinitLogistics");
				case LogisticsCompany.SFHaiWai:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.SFHaiWai.dll"), "JSON.GTA.Logistics.SFHaiWai.SFHaiWaiLogistics");
				case LogisticsCompany.WinitMinPacket:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.WinitMinPacket.dll"), "JSON.GTA.Logistics.WinitMinPacket.WinitMinPacketLogistics");
				case LogisticsCompany.DeepblueDebang:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.DBang.dll"), "JSON.GTA.Logistics.DBang.DBangLogistics",
						logisticsCompany);

				case LogisticsCompany.TFSheng:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.TFSheng.dll"), "JSON.GTA.Logistics.TFSheng.TFShengLogistics",
				logisticsCompany);

				// Eleven values share this type and pass themselves. CreateLogistics5 omits
				// Saifeiwl and Ecs, and CreateLogistics4 creates the type for ShuangXiang without
				// any argument.
				case LogisticsCompany.ShuangXiang:
				case LogisticsCompany.Asupon:
				case LogisticsCompany.Jjwl:
				case LogisticsCompany.Gdwl:
				case LogisticsCompany.BSWL:
				case LogisticsCompany.JYWY:
				case LogisticsCompany.Tmsd:
				case LogisticsCompany.Yfhd:
				case LogisticsCompany.Saifeiwl:
				case LogisticsCompany.Cnpost:
				case LogisticsCompany.Ecs:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.ShuangXiang.dll"), "JSON.GTA.Logistics.ShuangXiang.ShuangXiangLogistics",
						logisticsCompany);

				case LogisticsCompany.CDEKHaiWai:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.CDEKHaiWai.dll"), "JSON.GTA.Logistics.CDEKHaiWai.CDEKHaiWaiLogistics");

				case LogisticsCompany.XiaPu:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.XiaPu.dll"), "JSON.GTA.Logistics.XiaPu.XiaPuLogistics");

				// Eight values share this type. CreateLogistics5 accepts only Rapid, Swe and Czyt,
				// and rejects the rest.
				case LogisticsCompany.Rapid:
				case LogisticsCompany.Swe:
				case LogisticsCompany.Runshor:
				case LogisticsCompany.China99:
				case LogisticsCompany.Lp:
				case LogisticsCompany.Czyt:
				case LogisticsCompany.Zity:
				case LogisticsCompany.Dg56:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.YWSJ.dll"), "JSON.GTA.Logistics.YWSJ.YWSJLogistics",logisticsCompany);

				case LogisticsCompany.Hrex:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.TengFei.dll"), "JSON.GTA.Logistics.TengFei.TengFeiLogistics");

                case LogisticsCompany.GYYUNTONGEMS:
                case LogisticsCompany.HAIKUEMS:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.BaiHua.dll"), "JSON.GTA.Logistics.BaiHua.BaiHuaLogistics", logisticsCompany);

				case LogisticsCompany.XtPost:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.XinTong.dll"), "JSON.GTA.Logistics.XinTong.XinTongLogistics",logisticsCompany);
				case LogisticsCompany.JiaChengWl:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.JiaCheng.dll"), "JSON.GTA.Logistics.JiaCheng.JiaChengLogistics");


				// Nine values share this type, each passing itself. In CreateLogistics4 and
				// CreateLogistics5 only BeiE is routed here.
				case LogisticsCompany.Ttkd:
				case LogisticsCompany.Lqjms:
				case LogisticsCompany.Ludan:
				case LogisticsCompany.Tamall:
				case LogisticsCompany.Epdin:
				case LogisticsCompany.Sjky:
				case LogisticsCompany.BeiE:
                case LogisticsCompany.USG:
				case LogisticsCompany.Dmwl:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.BeiE.dll"), "JSON.GTA.Logistics.BeiE.BeiELogistics",logisticsCompany);

                case LogisticsCompany.ShunYouNew:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.ShunYouNew.dll"), "JSON.GTA.Logistics.ShunYouNew.ShunYouNewLogistics",logisticsCompany);

                case LogisticsCompany.ESB:
					return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.ESB.dll"), "JSON.GTA.Logistics.ESB.ESBLogistics");

				// From here down, most single-value cases forward the incoming value, even when
				// only one label leads to the type.
				case LogisticsCompany.WSTEMS:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.WST.dll"), "JSON.GTA.Logistics.WST.WSTLogistics",logisticsCompany);
                case LogisticsCompany.ZGYZWLJC:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.ChinaPostalNew.dll"), "JSON.GTA.Logistics.ChinaPostalNew.ChinaPostalNewLogistics",logisticsCompany);
                case LogisticsCompany.STGJWL:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.STGJ.dll"), "JSON.GTA.Logistics.STGJ.STGJLogistics", logisticsCompany);
                case LogisticsCompany.JSKDWLHZEMS:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.JSKD.dll"), "JSON.GTA.Logistics.JSKD.JSKDLogistics", logisticsCompany);
                // The type name JSKDLogistics appears in three different namespaces here and in
                // the next case as well. Each is a separate class, identified by its namespace.
                case LogisticsCompany.YDYHEMS:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.DHL.dll"), "JSON.GTA.Logistics.DHL.JSKDLogistics", logisticsCompany);
                case LogisticsCompany.SEMT:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.STQQCP.dll"), "JSON.GTA.Logistics.STQQCP.JSKDLogistics", logisticsCompany);
                case LogisticsCompany.BTYEMS:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.BTY.dll"), "JSON.GTA.Logistics.BTY.BTYLogistics", logisticsCompany);

                // Two values share this type, each passing itself.
                case LogisticsCompany.LJYH:
                case LogisticsCompany.RedImport:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.LJYHC.dll"), "JSON.GTA.Logistics.LJYHC.LJYHCLogistics", logisticsCompany);

                case LogisticsCompany.YLGJPXES:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.YLGJ.dll"), "JSON.GTA.Logistics.YLGJ.YLGJLogistics", logisticsCompany);
                case LogisticsCompany.BFYWL:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.BFY.dll"), "JSON.GTA.Logistics.BFY.BFYLogistics", logisticsCompany);
                // Two values share this type, each passing itself.
                case LogisticsCompany.BJLP:
                case LogisticsCompany.LPGJ:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.LPGJ.dll"), "JSON.GTA.Logistics.LPGJ.LPGJLogistics", logisticsCompany);
                case LogisticsCompany.JHD:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.JHD.dll"), "JSON.GTA.Logistics.JHD.JHDLogistics", logisticsCompany);
                case LogisticsCompany.HXGJ:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.HXGJ.dll"), "JSON.GTA.Logistics.HXGJ.HXGJLogistics", logisticsCompany);
                case LogisticsCompany.ZZYZWH:
                    return AssemblyUtility.CreateInstance<ILogistics2>(GetFullPath("JSON.GTA.Logistics.ZZYZ.dll"), "JSON.GTA.Logistics.ZZYZ.ZZYZLogistics", logisticsCompany);
				// Unlisted values get the same plain Exception and Chinese message as in
				// CreateLogistics4.
				default:  throw new Exception("无法找到当前物流对应的组件");
					

			}
		}

		/// <summary>
		/// Returns the ILogistics5 view, which GetLables needs to fetch PDF labels. Its parameter
		/// is named company, and the grouped lists are shorter versions of those in
		/// CreateLogistics2.
		/// </summary>
		public static ILogistics5 CreateLogistics5(LogisticsCompany company)
		{
			switch (company)
			{
				case LogisticsCompany.Zex:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.LorvaTia.dll"), "JSON.GTA.Logistics.LorvaTia.LorvaTiaLogistics");
                case LogisticsCompany.SFHHL:
                    return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.SFHLExpressIBS.dll"), "JSON.GTA.Logistics.SFHLExpressIBS.SFLogistics");
                case LogisticsCompany.SFTHui:
                    return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.SFTHui.dll"), "JSON.GTA.Logistics.SFTHui.SFLogistics");
                case LogisticsCompany.SF:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.SFExpress.dll"), "JSON.GTA.Logistics.SFExpress.SFLogistics");
				case LogisticsCompany.SFHHL_LMX:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.SFHLExpress.dll"), "JSON.GTA.Logistics.SFHLExpress.SFLogistics");
				case LogisticsCompany.Hhex:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.HHExpNew.dll"), "JSON.GTA.Logistics.HHExpNew.HHExpNewLogistics");
				case LogisticsCompany.XiaPu:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.XiaPu.dll"), "JSON.GTA.Logistics.XiaPu.XiaPuLogistics");
                case LogisticsCompany.ShunYouNew:
                    // Forwards company to the constructor, matching this value's call in
                    // CreateLogistics2.
                    return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.ShunYouNew.dll"), "JSON.GTA.Logistics.ShunYouNew.ShunYouNewLogistics",company);
                case LogisticsCompany.QFH:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.QFH.dll"), "JSON.GTA.Logistics.QFH.QFHLogistics");
				// Only three of the eight values routed to this type in CreateLogistics2 are
				// accepted here.
				case LogisticsCompany.Rapid:
				case LogisticsCompany.Swe:
				case LogisticsCompany.Czyt:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.YWSJ.dll"), "JSON.GTA.Logistics.YWSJ.YWSJLogistics",
						company);
				case LogisticsCompany.SmartParcel:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.SmartParcel.dll"), "JSON.GTA.Logistics.SmartParcel.SmartParcelLogistics");

				case LogisticsCompany.Btdair:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.Btdair.dll"), "JSON.GTA.Logistics.Btdair.BtdairLogistics");
				case LogisticsCompany.WishMail:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.WishMail.dll"),
						"JSON.GTA.Logistics.WishMail.WishMailLogistics");
				case LogisticsCompany.YunExpress:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.YunExpress.dll"), "JSON.GTA.Logistics.YunExpress.YunExpressLogistics");

				case LogisticsCompany.ALSATOR:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.Alsator.dll"), "JSON.GTA.Logistics.Alsator.AlsatorLogistics");

				case LogisticsCompany.Seko:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.HY-express.dll"), "JSON.GTA.Logistics.HY_express.HYLogistics");
				case LogisticsCompany.Ylexp:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.ylexp.dll"), "JSON.GTA.Logistics.ylexp.ylexpLogistics");


				// A subset of the Qy6 group in CreateLogistics2. Each label forwards company to
				// the shared type.
				case LogisticsCompany.BLGHK_I:
				case LogisticsCompany.STQQ:
				case LogisticsCompany.Hualei:
				case LogisticsCompany.LC56:
				case LogisticsCompany.CDPC:
				case LogisticsCompany.OceanBridge:
				case LogisticsCompany.SDNingJian:
				case LogisticsCompany.Prolog:
				case LogisticsCompany.AsendiaCn:
				case LogisticsCompany.GoodLoop:
				case LogisticsCompany.GlobalRoyal:
				case LogisticsCompany.Ribon:
				case LogisticsCompany.STDY:
				case LogisticsCompany.Emslhj:
				case LogisticsCompany.MailChil:
				case LogisticsCompany.ersanggo:
				case LogisticsCompany.CDREETN:
				case LogisticsCompany.ersan:
				case LogisticsCompany.ZTE:
				case LogisticsCompany.Kcwl:
				case LogisticsCompany.Lixu:
				case LogisticsCompany.Zhuoyue:
				case LogisticsCompany.Korestar:
				case LogisticsCompany.Transsion:
				case LogisticsCompany.Huiwin:
				case LogisticsCompany.Wanbai:
				case LogisticsCompany.Radar:
				case LogisticsCompany.Large:
				case LogisticsCompany.CNH:
				case LogisticsCompany.BTaoThreeGlobal:
				case LogisticsCompany.Greentown:
				case LogisticsCompany.CNE:
				case LogisticsCompany.CNROCK:
				case LogisticsCompany.Tintun:
				case LogisticsCompany.HXG:
				case LogisticsCompany.Songda:
				case LogisticsCompany.Shengxianda:
                case LogisticsCompany.Shengrun:
                case LogisticsCompany.Tongxinda:
                case LogisticsCompany.Tongxindabk:
                case LogisticsCompany.STAR:
				case LogisticsCompany.DragonSky:
				case LogisticsCompany.WAPEX:
				case LogisticsCompany.EmmisLkh:
				case LogisticsCompany.CNEX:
				case LogisticsCompany.Ebaimail:
				case LogisticsCompany.Asiamap:
				case LogisticsCompany.Eyoubao:
				case LogisticsCompany.Yunnex:
				case LogisticsCompany.SFCShanwei:
				case LogisticsCompany.JR56:
				case LogisticsCompany.Shuangxiang:
				case LogisticsCompany.Globtc:
				case LogisticsCompany.FastCN:
				case LogisticsCompany.AliWEHK:
				case LogisticsCompany.Rapid356:
				case LogisticsCompany.WinitQpost:
				case LogisticsCompany.Gjbsd:
				case LogisticsCompany.Lhre:
				case LogisticsCompany.OhqlyYiweiEms:
				case LogisticsCompany.OhqlyHHEms:
				case LogisticsCompany.Hualeis:
				case LogisticsCompany.Qiyuan:
				case LogisticsCompany.Xinpinhui:
				case LogisticsCompany.JYSD:
				case LogisticsCompany.JiepaiMyle:
				case LogisticsCompany.Emmsios:
				case LogisticsCompany.Tuoxinda:
				case LogisticsCompany.Transrush:
				case LogisticsCompany.Yqs:
				case LogisticsCompany.Topease:
				case LogisticsCompany.Hhex2016:
				case LogisticsCompany.AnHonTaiMing:
				case LogisticsCompany.Itdex:
				case LogisticsCompany.EYOU:
				case LogisticsCompany.Skypostal:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.Qy6.dll"), "JSON.GTA.Logistics.Qy6.Qy6Logistics", company);

				// Same address string as the CreateLogistics2 case for this value. The two must be
				// kept in step.
				case LogisticsCompany.Hytt:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.HualeiSystem.dll"), "JSON.GTA.Logistics.HualeiSystem.HualeiSystemLogistics",
						LogisticsCompany.Hytt, LogisticsServer.GetUri("http://120.77.52.53:8082-http://120.77.52.53"));

				case LogisticsCompany.QqpostEms:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.HualeiSystem.dll"), "JSON.GTA.Logistics.HualeiSystem.HualeiSystemLogistics",
						LogisticsCompany.QqpostEms, LogisticsServer.GetUri("http://120.24.155.2:8082-http://120.24.155.2:80"));
				case LogisticsCompany.GlobalFastExpress:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.HualeiSystem.dll"), "JSON.GTA.Logistics.HualeiSystem.HualeiSystemLogistics",
						LogisticsCompany.GlobalFastExpress, LogisticsServer.GetUri("http://123.207.108.40:8082-http://123.207.108.40:80"));
				case LogisticsCompany.StandardExpress:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.HualeiSystem.dll"), "JSON.GTA.Logistics.HualeiSystem.HualeiSystemLogistics",
						LogisticsCompany.StandardExpress, LogisticsServer.GetUri("http://139.196.7.201:8082-http://139.196.7.201:80"));

				case LogisticsCompany.JSBST:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.HualeiSystem.dll"), "JSON.GTA.Logistics.HualeiSystem.HualeiSystemLogistics",
						LogisticsCompany.JSBST, LogisticsServer.GetUri("http://120.77.85.1:8082-http://120.77.85.1"));

				case LogisticsCompany.WinitMinPacket:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.WinitMinPacket.dll"), "JSON.GTA.Logistics.WinitMinPacket.WinitMinPacketLogistics");
				case LogisticsCompany.Flytexpress:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.Flytexpress.dll"), "JSON.GTA.Logistics.Flytexpress.FlytexpressLogistics");

                // Ten of the sixteen values from CreateLogistics2's matching group. Emmis, Cas,
                // TianmiaoSZ, QtYanming, SFCHouston and AmazonYAnMing are absent and fall to the
                // default.
                case LogisticsCompany.EUB:
				case LogisticsCompany.Ydyh:
				case LogisticsCompany.Oceanus:
				case LogisticsCompany.YiweiSZ:
				case LogisticsCompany.Ydbk:
				case LogisticsCompany.Hitek:
				case LogisticsCompany.QianShou:
				case LogisticsCompany.Zhufu:
				case LogisticsCompany.Arkmedia:
				case LogisticsCompany.Aei:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.NingboXuri.dll"), "JSON.GTA.Logistics.NingboXuri.NingboXuriLogistics",
						company);
				case LogisticsCompany.BeiE:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.BeiE.dll"), "JSON.GTA.Logistics.BeiE.BeiELogistics",company);
				case LogisticsCompany.BaoShunLogistics:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.Selberia.dll"), "JSON.GTA.Logistics.Selberia.SelberiaLogistics");
				case LogisticsCompany.CneXps:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.Cnexps.dll"), "JSON.GTA.Logistics.Cnexps.CneLogistics", company);

				// Nine of the eleven values grouped on this type in CreateLogistics2.
				case LogisticsCompany.ShuangXiang:
				case LogisticsCompany.Asupon:
				case LogisticsCompany.Jjwl:
				case LogisticsCompany.Gdwl:
				case LogisticsCompany.BSWL:
				case LogisticsCompany.JYWY:
				case LogisticsCompany.Tmsd:
				case LogisticsCompany.Yfhd:
                case LogisticsCompany.Cnpost:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.ShuangXiang.dll"), "JSON.GTA.Logistics.ShuangXiang.ShuangXiangLogistics",
						company);

				case LogisticsCompany.ChuKou:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.ChuKou1.dll"), "JSON.GTA.Logistics.ChuKou1.ChuKou1Logistics");

				case LogisticsCompany.EPacket:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.ePacket.dll"), "JSON.GTA.Logistics.ePacket.EPacketLogistics");
				case LogisticsCompany.FourPx:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.FourPX.dll"), "JSON.GTA.Logistics.FourPX.FourPXLogistics");
                case LogisticsCompany.FourPxGs:
                    return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.FourPXNew.dll"), "JSON.GTA.Logistics.FourPXNew.Logistics");
				// The same false flag, display name and host as this value's case in
				// CreateLogistics2.
				case LogisticsCompany.JWEqt:
                    return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.JWEqt.dll"), "JSON.GTA.Logistics.JWEqt.MainLogistics", false, "捷网俄全通", "api.j-net.cn");
                case LogisticsCompany.JiaChengWl:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.JiaCheng.dll"), "JSON.GTA.Logistics.JiaCheng.JiaChengLogistics");
				case LogisticsCompany.EUB_PUS:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.Fenbevan2EUB.dll"), "JSON.GTA.Logistics.Fenbevan2EUB.FenbevanLogistics");
				case LogisticsCompany.Yanwen:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.Yanwen.dll"), "JSON.GTA.Logistics.Yanwen.YwLogistics");
				case LogisticsCompany.ZGYZWLJC:
                    return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.ChinaPostalNew.dll"), "JSON.GTA.Logistics.ChinaPostalNew.ChinaPostalNewLogistics",company);
                case LogisticsCompany.YywEMS:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.ImlYc.dll"),"JSON.GTA.Logistics.ImlYc.ImlYcLogistics",company);
            case LogisticsCompany.SZYYS:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.Szyys.dll"), "JSON.GTA.Logistics.Szyys.SzyysLogistics");
                case LogisticsCompany.BTYEMS:
                    return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.BTY.dll"), "JSON.GTA.Logistics.BTY.BTYLogistics", company);
                case LogisticsCompany.SFC:
					return AssemblyUtility.CreateInstance<ILogistics5>(GetFullPath("JSON.GTA.Logistics.SFC.dll"), "JSON.GTA.Logistics.SFC.SFCLogistics");
				// Unlike the other two methods, this one throws ArgumentOutOfRangeException
				// carrying the parameter name and the rejected value.
				default:
					throw new ArgumentOutOfRangeException("company", company, null);
			}
		}

		/// <summary>
		/// Returns false when the save dialog is cancelled. It returns true after the merge has
		/// run, including the case where merging stopped early after showing a message. Any
		/// exception escapes as a plain Exception carrying only the original message.
		/// </summary>
		public static bool GetLables(ILogistics5 logistics, LabelType labelType, LogisticsPacket[] datas, ShopType shopType)
		{
			// Images are downloaded before the dialog opens, so they are fetched even when the
			// user then cancels.
			try
			{
				//提前将要打印的的图片下载到本地
				DownloadImagesForOnlinePrintLabels(datas);

				//打开保存文件窗口
				var saveFileDialog = new Microsoft.Win32.SaveFileDialog
				{
					Filter = "PDF文件|*.pdf",
					FilterIndex = 0,
					FileName = DateTime.Now.ToString("'" + logistics.Company + "'yyyyMMdd_HHmmss")
				};
				// ShowDialog returns a nullable bool. Comparing with true treats both false and
				// null as a cancel.
				var results = saveFileDialog.ShowDialog();
				if (results == true)
				{
					// The path is read once, and the same value is later handed to the merge and
					// to the open prompt.
					var fileName = saveFileDialog.FileName;

					// Creates or overwrites the chosen file and fills it with every packet's label
					// pages, in packet order.
					MergePdfForForOnlinePrintLabels(logistics, saveFileDialog.FileName, labelType, datas, shopType);

					// Asks in Chinese whether to open the document and suggests a PDF reader for
					// printing. The file is opened only if the path is not blank and the user
					// agrees.
					if (!string.IsNullOrWhiteSpace(fileName) &&
								UserInterfaceFactory.Message.ConfirmYesNo("是否打开当前文档？(建议使用PDF阅读器打印文档)"))
						ProcessHelper.OpenFile(fileName);
					// Reached even if the merge returned early after a label fetch failed.
					return true;
				}
				// The user cancelled; no file was written.
				return false;
			}
			catch (Exception exception)
			{
				// Rewraps every failure as a new Exception with the same message. Callers see only
				// that message, not the original exception type or stack.
				throw new Exception(exception.Message);
			}

		}

		/// <summary>
		///  合并标签
		/// </summary>
		/// <param name="saveFileName">保存文件路径</param>
		/// <param name="generationType">发票模板选择</param>
		/// <param name="packets">包裹数据</param>
		/// <param name="shopType">站点类型</param>
		private static void MergePdfForForOnlinePrintLabels(ILogistics5 logistics, string saveFileName, LabelType generationType,
										  LogisticsPacket[] packets, ShopType shopType)
		{
			// One helper serves every packet. It builds the resized SKU labels and the invoice and
			// customs pages.
			var helper = new LogisticsPdfHelper();
            // Disposal order runs copy, then stream, then document, so closing the document
            // finishes the file that PdfCopy has written.
            using (var document = new Document())
            {
                // FileMode.Create replaces any existing file at this path, as the save dialog
                // allows.
                using (var stream = new FileStream(saveFileName, FileMode.Create))
                {
                    using (var copy = new PdfCopy(document, stream))
                    {
                        // The document must be opened before copy.AddDocument is called.
                        document.Open();
                        // Counts fetched labels. After the increment it is the 1-based position
                        // passed to the invoice builders.
                        var index = 0;
                        foreach (var data in packets)
                        {
                            byte[] buffer;
                            try
                            {
                                // Only the first packet gets IsPrint set to true, and this happens
                                // before its label is fetched.
                                if (index == 0)
                                {
                                    data.IsPrint = true;
                                }
                                //获得物流标签信息(检索出来的pdf)
                                buffer = logistics.GetPdfLabel(data, shopType);
                            }
                            catch (Exception exception)
                            {
                                // A fetch error is shown to the user and stops the merge without
                                // an exception. Labels already copied stay in the file, which is
                                // closed normally when the using blocks end.
                                MessageBoxHelper.ShowMessage(exception.Message);
                                return;
                            }
                            // An empty label aborts the whole merge with a Chinese message asking
                            // the user to retry. That exception reaches GetLables' catch.
                            if (buffer.Length == 0)
                            {
                                throw new Exception("标签下载失败，请重新操作！");
                            }
                            // Incremented only after a non-empty label arrives. For example, with
                            // three packets the second one is passed as 2 of 3.
                            index++;
                            // Only the SkuAndProduct label type replaces the buffer with a version
                            // that makes room for the SKU label.
                            if (generationType == LabelType.SkuAndProduct)
                            {
                                //如果需要打印sku标签 就调整物流标签的尺寸 给sku标签空出位置（用于粘贴）
                                buffer = helper.AddPrintLableWithSku(buffer, data);
                            }
                            // Each reader wraps one PDF buffer. The reader is disposed right after
                            // its pages are appended.
                            using (var reader = new PdfReader(buffer))
                            {
                                //合并pdf
                                copy.AddDocument(reader);
                            }
                            //同时打印物流单和发票单
                            if (generationType == LabelType.Invoice && data.PickingList.Length != 0)
                            {
                                // An invoice page follows each packet's label, but only when the
                                // packet has picked items. It receives the packet's position, the
                                // packet total and the carrier's Company.
                                using (var reader = new PdfReader(helper.CreateInvoiceForOnline(data, index, packets.Length, logistics.Company)))
                                {
                                    // Appended after the label, so each invoice sits directly
                                    // behind its own label in the output.
                                    copy.AddDocument(reader);
                                }
                            }
                            // The customs page is built by CreateInvoiceForOnline2. It is added
                            // under the same conditions as the invoice, for the CustomsDeclaration
                            // label type.
                            if (generationType == LabelType.CustomsDeclaration && data.PickingList.Length != 0)
                            {
                                // Receives the same position, total and Company arguments as the
                                // invoice builder.
                                using (var reader = new PdfReader(helper.CreateInvoiceForOnline2(data, index, packets.Length, logistics.Company)))
                                {
                                    copy.AddDocument(reader);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 手持机标签模式下
        /// 打印发票的时候需要拿到订单中的sku对应的图片对标签页面中的产品图片进行替换
        /// 这里吧包裹所有订单包中对应的sku产品图片下载到本地，在生产发票模板的时候直接填充，减少生产发票的时候再网络下载
        /// 提高程序效率
        /// 
        /// 这里使用了异步多任务下载图片
        /// 每次都是5张图片并发下载
        /// 如果图片全部下载成功就可以继续程序了
        /// </summary>
        /// <param name="datas"></param>
        private static void DownloadImagesForOnlinePrintLabels(IEnumerable<LogisticsPacket> datas)
        {
            // Gathers unique image URIs across all packets. Contains on a List keeps the first
            // occurrence and skips repeats.
            var imageUris = new List<string>();
            //从包裹中获得订单数据 从中拿到订单中的sku对应的产品图片
            foreach (var logisticsPacket in datas)
            {
                // Packets whose PickingList is null add no images here.
                if (logisticsPacket.PickingList != null)
                {
                    foreach (var pick in logisticsPacket.PickingList)
                    {
                        // Blank or whitespace URIs are skipped. A URI used by several items or
                        // packets is downloaded only once.
                        var imageUri = pick.ImageUri;
                        if (!string.IsNullOrWhiteSpace(imageUri) && !imageUris.Contains(imageUri))
                        {
                            imageUris.Add(imageUri);
                        }
                    }
                }
            }
            //判断图片是否存在
            if (imageUris.Any())
            {
                // Each worker maps one URI to its cache file path. The download runs only when
                // that file does not already exist.
                using (var tasks = new Multitask<string, string>(5, imageUris.ToArray(), imageUri =>
                {
                    // The cache location comes from ImageDownloader.GetCacheFile. An image that
                    // was cached before is reused without any network access.
                    var cacheFile = ImageDownloader.GetCacheFile(imageUri);
                    //判断是否被缓存
                    if (!File.Exists(cacheFile))
                    {
                        // The cache folder is created when it is missing, so that
                        // File.WriteAllBytes has a directory to write into.
                        var directoryName = Path.GetDirectoryName(cacheFile);
                        if (!Directory.Exists(directoryName))
                        {
                            Directory.CreateDirectory(directoryName);
                        }
                        // The whole image is downloaded into memory and then written. A failed
                        // download leaves no file, so the next run tries again.
                        File.WriteAllBytes(cacheFile, ImageUtility.DownloadImage(imageUri));
                    }
                    // The returned path is the worker's result type; this method does not use it
                    // afterwards.
                    return cacheFile;
                }))
                {
                    // The Chinese title reads as product images.
                    tasks.Title = "产品图片";
                    tasks.StatusChanged += GetOnlinePrintLablesTask_StatusChanged;
                    // Blocks until every URI has been processed. Disposing the Multitask comes
                    // only after that.
                    tasks.WaitAll();
                }
            }
        }
        
        private static void GetOnlinePrintLablesTask_StatusChanged(object sender, EventArgs e)
        {
            var task = (IMultitask)sender;
        }
	}
}
