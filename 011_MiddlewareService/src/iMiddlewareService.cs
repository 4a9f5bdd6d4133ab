using System;

namespace MiddlewareService
{
    #region Middleware Interfaces

    /// <summary>
    /// The interface for middleware service library classes
    /// </summary>
    public interface iMiddlewareService
    {
		/// <summary>
		/// Event to notify subscribers that products were updated
		/// </summary>
		event EventHandler ProductUpdate;

		/// <summary>
		/// Event to notify subscribers that advertisements were updated
		/// </summary>
		event EventHandler AdvertisementUpdate;

		/// <summary>
		/// Event to notify subscribers that the cart's price promotions were updated
		/// </summary>
		event EventHandler PromotionUpdate;

        /// <summary>
        /// Event to notify subscribers that the reboot command was issued by the middleware server
        /// </summary>
        event EventHandler Reboot;

		/// <summary>
		/// Event to notify subscribers that the soft reboot command was issued by the middleware server (reboots the software only)
		/// </summary>
		event EventHandler SoftReboot;

		/// <summary>
		/// Gets the un-authorized flag
		/// </summary>
		bool Unauthorized { get; }

        /// <summary>
        /// Gets the middleware service's last heartbeat timestamp
        /// </summary>
        DateTime LastHeartbeat { get; }

        /// <summary>
        /// Gets the timestamp of the last previous product update
        /// </summary>
        DateTime LastProductUpdate { get; }

		/// <summary>
		/// Gets the current outdoor weather conditions
		/// </summary>
		WeatherDTO Weather { get; }

        /// <summary>
        /// Gets the equipment activation code
        /// </summary>
        string ActivationCode { get; }

        /// <summary>
        /// Start timed routines to update the retrieve products and push out sales
        /// </summary>
        void Start();

        /// <summary>
        /// Stop timed routines to update products and push out sales
        /// </summary>
        void Stop();

		/// <summary>
		/// Updates the product indvar file
		/// </summary>
		void UpdateProducts();

		/// <summary>
		/// Updates the planogram indvar file
		/// </summary>
		void UpdatePlanograms();

		/// <summary>
		/// Convert collection reports to collection objects and send them to the middleware server
		/// </summary>
		void PostCollection();

		/// <summary>
		/// Posts local messages to middleware service
		/// </summary>
		void PostMessages();

		/// <summary>
		/// Gets the advertisement campaign schedule and downloads files
		/// </summary>
		void UpdateAdvertisements();

		/// <summary>
		/// Gets metadata for the device
		/// </summary>
		/// <returns>True if metadata is successfully updated</returns>
		bool UpdateMetadata();

		/// <summary>
		/// Updates the local outdoor weather conditions
		/// </summary>
		WeatherDTO UpdateWeather();
    }

    #endregion
}
