using Xunit;
using System;
namespace TordaZa.Tests {
public class Probe {
  [Fact] public void Send() {
    string log="";
    void T(string n, Action a){ try { a(); log += n+": ok\n"; } catch (Exception ex) { log += n + ": " + ex.GetType().Name + " " + ex.Message.Split('\n')[0] + "\n"; } }
    T("cu-cctor", () => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TordaZa.Utils.CommonUtils).TypeHandle));
    T("b64prep", () => System.Runtime.CompilerServices.RuntimeHelpers.PrepareMethod(typeof(TordaZa.Utils.CommonUtils).GetMethod("Base64Encode").MethodHandle));
    T("fsc", () => TordaZa.Utils.CommonUtils.FileSizeConvert(10));
    T("b64", () => TordaZa.Utils.CommonUtils.Base64Encode("x"));
    T("json", () => TordaZa.Utils.JsonUtil.GetJsonResult("{}"));
    T("logutil", () => TordaZa.Utils.LogUtil.Error(new Exception("x")));
    T("lstype", () => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TordaZa.LocalSetting).TypeHandle));
    T("lstype2", () => { var t = typeof(TordaZa.LocalSetting); log += t.FullName + "\n"; });
    T("setproxy", () => System.Runtime.CompilerServices.RuntimeHelpers.PrepareMethod(typeof(TordaZa.Utils.WebAPIHelper).GetMethod("SetProxy").MethodHandle));
    T("restart", () => System.Runtime.CompilerServices.RuntimeHelpers.PrepareMethod(typeof(TordaZa.Utils.WebAPIHelper).GetMethod("ReStart").MethodHandle));
    T("logoutc", () => System.Runtime.CompilerServices.RuntimeHelpers.PrepareMethod(typeof(TordaZa.Utils.WebAPIHelper).GetMethod("LogoutControl").MethodHandle));
    T("send", () => System.Runtime.CompilerServices.RuntimeHelpers.PrepareMethod(typeof(TordaZa.Utils.WebAPIHelper).GetMethod("Send").MethodHandle));
    System.IO.File.WriteAllText("/tmp/probe.txt", log);
  }
}}
