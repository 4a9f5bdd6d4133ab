using NLog.Layouts;
using System.ServiceModel;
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
  ERROR,
  Timeout = TIMEOUT,
  Success = SUCCESS,
  Failure = ERROR
 }

 public class CardRegistrationResult
 {
  public RegistrationResult RegistrationResult { get; set; }
  public string Message { get; set; }
 }

 /// <summary>
 /// How the new account holder is reached; sent to the service as preferredCommType.
 /// </summary>
 public enum CardRegistrationCommunicationType
 {
  Email = 1,
  Mobile = 2
 }

 public interface iDalteLinService
 {
  event System.EventHandler<CardRegistrationResult> RegistrationSubmitted;

  void RegisterNewCard(CardRegistration reg);
 }

}
