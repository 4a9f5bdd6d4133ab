using NLog.Layouts;
using System.ServiceModel;
using DalteLin.Logger;
using AlertService;
using System.Collections.Concurrent;

namespace DalteLin
{
 /// <summary>
 /// TIMEOUT is the default value of an unset RegistrationResult, being first.
 /// </summary>
 public enum RegistrationResult
 {
  TIMEOUT,
  SUCCESS,
  ERROR
 }

 public class CardRegistrationResult
 {
  public RegistrationResult RegistrationResult { get; set; }
  public string Message { get; set; }
 }

}
