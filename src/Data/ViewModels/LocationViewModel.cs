/*
 * Keeps two parallel views of the location table for the UI: the Entity Framework Local cache of
 * Location entities, and a separate collection of ExpLocation wrappers built from it, alongside
 * the vehicle set and its ExpVehicle copies. The constructor loads both sets, wraps them and hooks
 * change handlers, so that activating one ExpLocation later deactivates the others and selects it.
 * CreateVehicle names or reuses a vehicle, makes it the only active one, then calls
 * CreateOrActivateLocation. That method finds or creates the door location for the active vehicle
 * on a worker thread and marshals collection changes to the WPF dispatcher. The addedVehicleTwice
 * flag carries the answer from the existing-VIN dialog in CreateVehicle into that following call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using MoreLinq;
using DevExpress.Xpf.Core;

using EZMetrology.EZAnything.Data;
using EZMetrology.EZAnything.Data.Models;
using System.Data.Entity.Validation;
using System.Windows;
using Audit.CustomDialogs;

namespace Audit.Data.ViewModels
{
	/// <summary>
	/// Location subclass used as the UI-side row, carrying an ExpVehicle reference and an icon
	/// derived from IsViewed.
	/// </summary>
	public class ExpLocation : Location
	{
		public ExpVehicle ExpVehicle { get; set; }

		/// <summary>
		/// Built on every read by running IsViewed through a new BoolToIconConverter, so it
		/// reflects the current flag but is not cached.
		/// </summary>
		public System.Windows.Media.Imaging.BitmapSource IsViewedIcon
		{
			get { return (System.Windows.Media.Imaging.BitmapSource)new Converters.BoolToIconConverter().Convert(IsViewed, null, null, null); }
		}

		/// <summary>
		/// Builds the ExpVehicle from the Vehicle the base constructor leaves on this instance.
		/// </summary>
		public ExpLocation() : base()
		{
			ExpVehicle = new ExpVehicle(this.Vehicle);
		}

		/// <summary>
		/// Copies from an existing entity through the base constructor; ConvertToExpLocations
		/// relies on this to wrap each cached Location.
		/// </summary>
		public ExpLocation(Location l) : base(l)
		{
        }
		
		/// <summary>
		/// Passes the same ExpVehicle to the base constructor and keeps it in ExpVehicle, so both
		/// properties point at one object.
		/// </summary>
		public ExpLocation(string newName, ExpVehicle expVehicle, DoorLocation doorLocation = DoorLocation.LeftFront) : base(newName, expVehicle, doorLocation)
		{
			ExpVehicle = expVehicle;
        }
	}

	public class LocationViewModel : BindableBase
	{
		/// <summary>
		/// Raised by the SelectedLocation setter only when a newly selected location was not yet
		/// viewed.
		/// </summary>
		public EventHandler<EventArgs> OnChangeViewedMeasurements;
		/// <summary>
		/// Backing DbSet; Locations exposes its Local cache, so adds to Locations become pending
		/// inserts in the context.
		/// </summary>
		DbSet<Location> locations;

		public ObservableCollection<Location> Locations => locations.Local;
		
		/// <summary>
		/// Holds wrapper objects distinct from the entities in Locations, which is why the
		/// selection helpers below loop over both collections.
		/// </summary>
		public ObservableCollection<ExpLocation> ExpLocations { get; set; }

		/// <summary>
		/// Reads only ls.Local, so it wraps entities already loaded into the context and never
		/// queries the database; an empty cache yields an empty collection.
		/// </summary>
		public static ObservableCollection<ExpLocation> ConvertToExpLocations(DbSet<Location> ls)
		{
			var tempLocs = new ObservableCollection<ExpLocation>();
			foreach (var l in ls.Local)
			{
				var temp = new ExpLocation(l);
				tempLocs.Add(temp);
			}
			return tempLocs;
		}

		private ExpLocation selectedLocation;
		public ExpLocation SelectedLocation
		{
			get { return selectedLocation; }
			// The flag is set and the event raised only when a handler is attached; during the
			// constructor none can be attached yet, so the initial selection leaves IsViewed
			// unchanged.
			set
			{
				// The assignment and the IsViewed update happen while holding
				// CompleteMeasurementsViewModel.MeasurementLocker, so code holding that lock does
				// not see them half done.
				lock (CompleteMeasurementsViewModel.MeasurementLocker)
				{
					SetValue(ref selectedLocation, value);
					if(value != null && value.IsViewed == false && OnChangeViewedMeasurements != null)
					{
						value.IsViewed = true;
						OnChangeViewedMeasurements(this, new EventArgs());
					}
				}
			}
		}

		public DbSet<Vehicle> Vehicles;
        public ObservableCollection<ExpVehicle> ExpVehicles;
		/// <summary>
		/// Set when the user keeps an existing VIN in CreateVehicle; CreateOrActivateLocation reads
		/// it and clears it after a successful reuse.
		/// </summary>
		bool addedVehicleTwice = false;

        public LocationViewModel() : base()
		{
		}

		/// <summary>
		/// Order matters: Local is loaded and hooked before wrapping, every wrapper is hooked
		/// before ExpLocations itself, and SelectedLocation is set before the vehicle handlers
		/// exist.
		/// </summary>
		public LocationViewModel(
			DbSet<Location>  newLocations,
			DbSet<Vehicle>   newVehicles
			) : this()
		{
			locations = newLocations;
			newLocations.Load(); // Load data from database in to local cache
            // Hooks adds and removes on the entity cache so that new Location entities get
            // location_PropertyChanged attached.
            newLocations.Local.CollectionChanged += Locations_CollectionChanged;

			// Reloads with Vehicle and Measurements included, so the wrappers built next can reach
			// each location's vehicle and measurements from the cache.
			newLocations.Include(l => l.Vehicle).Include(l => l.Measurements).Load();
			ExpLocations = ConvertToExpLocations(newLocations);

            foreach (var loc in ExpLocations)
			{
				loc.PropertyChanged += location_PropertyChanged;
			}
			ExpLocations.CollectionChanged += Locations_CollectionChanged;

			// Picks the first location flagged IsActive, or null when none is active.
			SelectedLocation = ExpLocations.FirstOrDefault(l => l.IsActive == true);
            Vehicles = newVehicles;
			newVehicles.Load(); // Load data from database in to local cache
			// ExpVehicles is built from the loaded vehicle set and holds separate objects, which
			// vehicle_PropertyChanged keeps in step.
			ExpVehicles = ExpVehicle.ConvertToExpVehicles(Vehicles);
            foreach (var veh in newVehicles)
			{
				veh.PropertyChanged += vehicle_PropertyChanged;
            }
		}

		/// <summary>
		/// Copies Vin, Name, Description and Age from the changed Vehicle to every ExpVehicle with
		/// the same Id, then raises "VehicleInformation" for bindings; other properties are not
		/// copied.
		/// </summary>
		private void vehicle_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
            foreach (var m in ExpVehicles.Where(m => m.Id == ((Vehicle)sender).Id))
            {
				m.Vin = ((Vehicle)sender).Vin;
				m.Name = ((Vehicle)sender).Name;
				m.Description = ((Vehicle)sender).Description;
				m.Age = ((Vehicle)sender).Age;
            }
			OnPropertyChanged("VehicleInformation");
		}

		/// <summary>
		/// Shared by the entity cache and ExpLocations; Cast&lt;Location&gt; accepts both because
		/// ExpLocation derives from Location. Only Add and Remove are handled, so a Reset attaches
		/// or detaches nothing.
		/// </summary>
		void Locations_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Add)
			{
				foreach (var location in e.NewItems.Cast<Location>())
				{
					location.PropertyChanged += location_PropertyChanged;
				}
			}

			if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				foreach (var location in e.OldItems.Cast<Location>())
				{
					location.PropertyChanged -= location_PropertyChanged;
				}
			}

		}

		/// <summary>
		/// Only ExpLocation senders are acted on; plain Location entities also route here but the
		/// "as" cast gives null and nothing happens.
		/// </summary>
		void location_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			ExpLocation changedLocation = sender as ExpLocation;
			
			// Reacts only to IsActive turning true; the false assignments made inside re-enter
			// this handler but fail this test, so there is no recursion.
			if (e.PropertyName == "IsActive" && changedLocation != null && changedLocation.IsActive)
			{
                // set each expvehicle not active
                foreach (var veh in ExpVehicles)
                {
                    veh.IsActive = false;
                }
                // Other locations are matched by Id and lose both IsActive and IsViewed, leaving
                // the changed one as the single active location.
                foreach (var loc in ExpLocations.Where(l => l.Id != changedLocation.Id))
                {
                    loc.IsActive = false;
                    loc.IsViewed = false;
                }
				changedLocation.Vehicle.IsActive = true;
                // Assigning SelectedLocation runs its setter, which may mark the location viewed
                // and raise OnChangeViewedMeasurements.
                SelectedLocation = changedLocation;
			}
		}

        /// <summary>
        /// Counts only vehicles in the Local cache; returns false when the set or its cache is null
        /// or the cache is empty.
        /// </summary>
        public bool CheckForAnyVehicle()
        {
            if(Vehicles == null || Vehicles.Local == null)
            {
                return false;
            }
            if (Vehicles.Local.Count() > 0)
            {
                return true;
            }
            else
                return false;
        }

        #region ViewingLocations

        /// <summary>
        /// Updates only the ExpLocation wrappers; the entities in Locations keep their IsViewed
        /// values.
        /// </summary>
        public void ViewAllLocations()
		{
			foreach (var location in ExpLocations)
			{
				location.IsViewed = true;
			}
		}

		/// <summary>
		/// Clears IsViewed on every wrapper; the entities in Locations are not touched.
		/// </summary>
		public void ViewNoLocations(bool silent)
		{
			foreach (var location in ExpLocations)
			{
				location.IsViewed = false;
			}
		}

		#endregion

		#region SelectingLocations

		public void SelectAllLocation()
		{
			foreach (var location in ExpLocations)
			{
				location.IsSelected = true;
			}

			foreach (var location in Locations)
			{
				location.IsSelected = true;
			}
		}

		public void DeselectAllLocation()
		{
			foreach (var location in ExpLocations)
			{
				location.IsSelected = false;
			}

			foreach (var location in Locations)
			{
				location.IsSelected = false;
			}
		}

		/// <summary>
		/// Flips IsSelected on each wrapper and each entity separately, so the two collections stay
		/// mirrored only if they matched beforehand.
		/// </summary>
		public void InvertSelectedLocations()
		{
			foreach (var location in ExpLocations)
			{
				if (location.IsSelected)
				{
					location.IsSelected = false;
				}
				else
				{
					location.IsSelected = true;
				}
			}
			foreach (var location in Locations)
			{
				if (location.IsSelected)
				{
					location.IsSelected = false;
				}
				else
				{
					location.IsSelected = true;
				}
			}
		}
		#endregion

		#region LocationManipulation

		/// <summary>
		/// Sets all locations to not be active
		/// </summary>
		public void NoActiveLocations()
		{
            foreach (var location in ExpLocations)
            {
                location.IsActive = false;
            }
            foreach (var location in Locations)
            {
                location.IsActive = false;
            }
		}

		/// <summary>
		/// Requires SelectedLocation to be set; a wrapper matches only if Id and Name are equal and
		/// it shares the same Measurements reference.
		/// </summary>
		public void SetActiveLocation()
		{
			foreach (var location in ExpLocations)
			{
				if (location.Id == SelectedLocation.Id && location.Name == SelectedLocation.Name && location.Measurements == SelectedLocation.Measurements)
				{
					location.IsActive = true;
				}
			}
		}

		/// <summary>
		/// Defaults the door to "Left Front Door" for the two placeholder menu values and the name
		/// to "NewVehicle" when blank. A non-blank VIN already stored goes through the dialog;
		/// anything else creates a vehicle with a numbered name if needed.
		/// </summary>
		public async Task CreateVehicle(string doorMenuSelection, string vin = "", string name = "", string description = "", bool newVehicleBtn = false)
		{
			var doorMenu = doorMenuSelection;
			if (doorMenuSelection == "No Door Selected" || doorMenuSelection == "NewVehicle")
			{
				doorMenu = "Left Front Door";
			}
			if (name == "")
			{
				name = "NewVehicle";
			}

			ExpVehicle tempExpVeh = ExpVehicles.FirstOrDefault(veh => veh.Vin == vin && veh.Name == name && veh.Description == description);
			Vehicle tempVeh = Vehicles.Local.FirstOrDefault(veh => veh.Vin == vin && veh.Name == name && veh.Description == description);
            List<string> sameBaseNames = new List<string>();
            List<string> sameBaseVins = new List<string>();
            var basicCarNameCount = 1;
            var vinCount = 1;

            //VIN
            if (Vehicles.Any(v => v.Vin == vin) && vin != "") 
            {
				//vin exists
				Vehicle existingVeh = Vehicles.Local.Where(x => x.Vin == vin).FirstOrDefault();
				// A kept vehicle with doors is marked active only as a copy, so
				// CreateOrActivateLocation takes the addedVehicleTwice path and selects its door. A
				// kept vehicle with no door yet is the cached one, so its chosen door is created.
				tempVeh = Locations.Any(l => l.Vehicle == existingVeh) ? new Vehicle(existingVeh.Name, existingVeh.Vin, existingVeh.Description) : existingVeh;
                tempExpVeh = ExpVehicles.Where(x => x.Vin == vin).FirstOrDefault();
                if (tempVeh == null || tempExpVeh == null)
                {
                    tempVeh = new Vehicle(name, vin, description);
                    tempExpVeh = new ExpVehicle(name, vin, description);
				}
                // The dialog is modal; a result of "New" adds a renamed copy, and any other result
                // reuses the existing vehicle and sets addedVehicleTwice.
                ExistingVinFoundWindow w = new ExistingVinFoundWindow();
                w.ShowDialog();
                if (w.Result == "New")
                {

						foreach (var item in ExpVehicles)
					{
						var tempnameexpexist = formatname(item.Name);

						if (tempnameexpexist == name)
						{
							sameBaseNames.Add(tempnameexpexist);
						}
					}
					foreach (var item1 in ExpVehicles)
					{
						var tempvinexpexist = FormatVin(item1.Vin);

						if (tempvinexpexist == vin)
						{
							sameBaseVins.Add(tempvinexpexist);
						}
					}
					// The suffix is the count of ExpVehicles whose base name equals name, padded
					// to three digits: with "Sedan" and "Sedan(001)" present the count is 2,
					// giving "Sedan(002)". The VIN gets a suffix the same way.
					if (sameBaseNames != null && sameBaseNames.Count > 0)
					{
						basicCarNameCount = sameBaseNames.Count();
						name = (name + "(" + basicCarNameCount.ToString().PadLeft(3, '0') + ")");
					}
					if (sameBaseVins != null && sameBaseVins.Count > 0)
					{
						vinCount = sameBaseVins.Count();
						vin = (vin + "(" + vinCount.ToString().PadLeft(3, '0') + ")");
					}
                    tempVeh = new Vehicle(name, vin, description);
                    tempExpVeh = new ExpVehicle(name, vin, description);
                    ExpVehicles.Add(tempExpVeh);
                    Vehicles.Add(tempVeh);
                }
                else
                {
                    addedVehicleTwice = true;
                }
			}
            else
            {

						foreach (var item in ExpVehicles)
				{
					var tempnameexp = formatname(item.Name);

					if (tempnameexp == name)
					{
						sameBaseNames.Add(tempnameexp);
					}
				}
				// Same numbering as the VIN branch, applied only to the name; the VIN is kept as
				// entered.
				if (sameBaseNames != null && sameBaseNames.Count > 0)
				{
					basicCarNameCount = sameBaseNames.Count();
					tempVeh = new Vehicle(name + "(" + basicCarNameCount.ToString().PadLeft(3, '0') + ")", vin, description);
					tempExpVeh = new ExpVehicle(name + "(" + basicCarNameCount.ToString().PadLeft(3, '0') + ")", vin, description);
				}
                else
                {
					tempVeh = new Vehicle(name, vin, description);
					tempExpVeh = new ExpVehicle(name, vin, description);
				}
				ExpVehicles.Add(tempExpVeh);
                Vehicles.Add(tempVeh);
            }
			// Clears every active vehicle in both collections first, so the one marked next is the
			// only active vehicle CreateOrActivateLocation can find.
			Vehicles.Local.Where(v => v.IsActive == true).ForEach(v => v.IsActive = false);
            ExpVehicles.Where(v => v.IsActive == true).ForEach(v => v.IsActive = false);
			tempVeh.IsActive = tempExpVeh.IsActive = true;
			// Clears the selection on the UI thread; a null value skips the viewed-flag logic in
			// the setter.
			Application.Current.Dispatcher.Invoke(() => SelectedLocation = null);

			await CreateOrActivateLocation(doorMenu, tempVeh.Name, tempVeh.Vin);
		}
        /// <summary>
        /// Strips a five-character suffix such as "(001)" when the VIN contains "(" and ends with
        /// ")": "ABC123(002)" becomes "ABC123". Any other value is returned unchanged, including
        /// when an exception occurs.
        /// </summary>
        public string FormatVin(string vin)
        {
            var existingvin = "";
            try
            {
                if (vin.Contains("("))
                {
                    try
                    {
                        if (vin[vin.Length - 1] == ')')
                        {
                            existingvin = vin.Substring(0, vin.Length - 5);
                        }
                        else
                        {
                            existingvin = vin;
                        }
                    }
                    catch
                    {
                        existingvin = vin;
                    }
                }
                else
                    existingvin = vin;
            }
            catch
            {
                return vin;
            }
            return existingvin;
        }

        /// <summary>
        /// Returns the base name used for numbering. "Sedan(003)" loses its last five characters to
        /// give "Sedan". A name containing "(" without a closing ")" whose last three characters
        /// are digits loses those three. Names too short for Substring, and names without "(", come
        /// back unchanged.
        /// </summary>
        public string formatname(string name)
        {
            var existingname = "";
            try
            {
                if (name.Contains("("))
                {
                    try
                    {
                        if (name[name.Length - 1] == ')')
                        {
                            existingname = name.Substring(0, name.Length - 5);
                        }
                        else
                        {
                            var s = name.Substring(name.Length - 3, 3);
                            int n = 0;                  
                            foreach (char c in s)
                            {
                                if (char.IsDigit(c))
                                {
                                    n++;
                                }
                            }
                            if (n == 3)
                            {
                                existingname = name.Substring(0, name.Length - 3);
                            }
                            else
                                existingname = name;
                        }
                    }
                    catch
                    {
                        existingname = name;
                    }
                }
                else
                    existingname = name;
            }
            catch
            {
                existingname = name;
            }
            return existingname;
        }

        /// <summary>
        /// Returns Ok at once if a wrapper with this location and vehicle name already exists.
        /// Otherwise it builds a new wrapper and entity, adds both on the UI thread and raises
        /// "UpdateDatabase". Any exception yields Failed.
        /// </summary>
        public Result CreateLocation(string carname, string locationname)
        {
            ExpLocation tempExpLoc = ExpLocations.FirstOrDefault(x => x.Name == locationname && x.Vehicle.Name == carname);
            Location tempLoc = Locations.FirstOrDefault(x => x.Name == locationname && x.Vehicle.Name == carname); ;

            try
            {
                if (tempExpLoc != null)
                {
                    return Result.Ok;
                }
                ExpVehicle expVeh = ExpVehicles.FirstOrDefault(x => x.Name == carname);
                // Queries the DbSet rather than Local, so the vehicle is looked up among stored
                // rows.
                Vehicle veh = Vehicles.Where(x => x.Name == carname).FirstOrDefault();
                DoorLocation dl = DoorLocation.None;


                // Maps the menu text to a DoorLocation; any other text leaves DoorLocation.None.
                if (locationname == "Left Front Door")
                {
                    dl = DoorLocation.LeftFront;
                }
                else if (locationname == "Left Rear Door")
                {
                    dl = DoorLocation.LeftRear;
                }
                else if (locationname == "Right Front Door")
                {
                    dl = DoorLocation.RightFront;
                }
                else if (locationname == "Right Rear Door")
                {
                    dl = DoorLocation.RightRear;
                }
                else if (locationname == "Hood")
                {
                    dl = DoorLocation.Hood;
                }
                else if (locationname == "Trunk")
                {
                    dl = DoorLocation.Trunk;
                }



				tempExpLoc = new ExpLocation(locationname, expVeh, dl);
				tempLoc = new Location(locationname, veh, dl);

                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                 {
                     ExpLocations.Add(tempExpLoc);
                     Locations.Add(tempLoc);
                     OnPropertyChanged("UpdateDatabase");
                 });
                return Result.Ok;
            }
            catch
            {
                return Result.Failed;
            }
        }

        /// <summary>
        /// Creates a new ExpLocation based on selected door location, or activates the existing one.
        /// </summary>
        /// <param name="locationName"></param>
        /// <param name="name"></param>
        /// <param name="vin"></param>
        /// <returns></returns>
        public async Task<Result> CreateOrActivateLocation(string locationName, string name = "", string vin = "")
        {
            // Runs on a thread-pool thread; collection adds, activation and message boxes in the
            // active-vehicle branch go through Dispatcher.Invoke so they run on the UI thread.
            return await Task.Run(() =>
            {
                // check for any vehicles
                if (ExpVehicles.Any())
                {
                    // check for an active vehicle
                    Vehicle tempVeh = Vehicles.Local.FirstOrDefault(v => v.IsActive);
                    // An active cached vehicle exists: reuse its location with this name or create
                    // one, then make it the only active location.
                    if(tempVeh != null)
                    {
                        // if exists set create or activate location
                        ExpLocation tempExpLoc = ExpLocations.FirstOrDefault(el => el.Name == locationName && el.Vehicle.Name == tempVeh.Name);
                        Location tempLoc = Locations.FirstOrDefault(el => el.Name == locationName && el.Vehicle.Name == tempVeh.Name);

					    // A new location gets a fresh ExpVehicle copied from the active vehicle,
					    // and the same door mapping as CreateLocation.
					    if(tempExpLoc == null)
						{
							DoorLocation dl = DoorLocation.None;


							if (locationName == "Left Front Door")
							{
								dl = DoorLocation.LeftFront;
							}
							else if (locationName == "Left Rear Door")
							{
								dl = DoorLocation.LeftRear;
							}
							else if (locationName == "Right Front Door")
							{
								dl = DoorLocation.RightFront;
							}
							else if (locationName == "Right Rear Door")
							{
								dl = DoorLocation.RightRear;
							}
							else if (locationName == "Hood")
							{
								dl = DoorLocation.Hood;
							}
							else if (locationName == "Trunk")
							{
								dl = DoorLocation.Trunk;
							}

							var tempExpVeh = new ExpVehicle(tempVeh);
							tempExpLoc = new ExpLocation(locationName, tempExpVeh, dl);
							tempLoc = new Location(locationName, tempVeh, dl);
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                ExpLocations.Add(tempExpLoc);
                                Locations.Add(tempLoc);
                            });
                        }
                        
                        // Others are deactivated by Id comparison, then both copies are marked
                        // active and viewed and the wrapper is selected; "UpdateDatabase" is
                        // raised afterwards.
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            foreach (var el in ExpLocations.Where(el => el.Id != tempExpLoc.Id))
                            {
                                el.IsActive = false;
                            }
                            foreach (var el in Locations.Where(x => x.Id != tempLoc.Id))
                            {
                                el.IsActive = false;
                            }
                            // set active location
                            tempLoc.IsActive = tempExpLoc.IsActive = tempLoc.IsViewed = tempExpLoc.IsViewed = true;
                            SelectedLocation = tempExpLoc;
                            OnPropertyChanged("UpdateDatabase");
                        });
                        return Result.Ok;
                    }
                    // else check for addedvehicletwice
                    if (addedVehicleTwice == true)
                    {
                        // do what i would do when a vehicle exists already and user wants to use the one that exists already
                        Location existingLocation = locations.Where(x => x.Vehicle.Vin == vin && x.Vehicle.Name == name).FirstOrDefault();
                        ExpLocation existingExpLocation = ExpLocations.Where(x => x.Vehicle.Vin == vin && x.Vehicle.Name == name).FirstOrDefault();
                        // If either lookup finds nothing, the flag stays set and the "(01)"
                        // message is shown.
                        if (existingLocation != null && existingExpLocation != null)
                        {
                            foreach (var el in ExpLocations)
                            {
                                el.IsActive = false;
                            }
                            foreach (var el in Locations)
                            {
                                el.IsActive = false;
                            }
                            existingExpLocation.IsViewed = true;
                            existingExpLocation.IsActive = true;
                            existingLocation.IsViewed = true;
                            existingLocation.IsActive = true;
                            existingLocation.Vehicle.IsActive = true;
                            addedVehicleTwice = false;

                            // BeginInvoke queues the notification on the UI thread without
                            // waiting, so this call returns Ok before NotifyUserAddedVinTwice
                            // handlers run.
                            Application.Current.Dispatcher.BeginInvoke(
                                System.Windows.Threading.DispatcherPriority.Normal,
                                new Action(() =>
                                {
                                    OnNotifyUserAddedVinTwice(this, new EventArgs());
                                }));
                            return Result.Ok;
                        }
                        else
                        {
							System.Windows.Application.Current.Dispatcher.Invoke(() =>
							{
								DXMessageBox.Show("Please add a vehicle to proceed.", "No Active Vehicle (01)",
									MessageBoxButton.OK, MessageBoxImage.Hand);
							});
							return Result.Failed;
						}
                    }
                    else
                    {
						System.Windows.Application.Current.Dispatcher.Invoke(() =>
						{
							DXMessageBox.Show("Please add a vehicle to proceed.", "No Active Vehicle (01)",
								MessageBoxButton.OK, MessageBoxImage.Hand);
						});
						return Result.Failed;
					}
                }
                else
                {
					//They wont be able to add a locaiton without adding a vehicle first so this really doesnt have a point
					System.Windows.Application.Current.Dispatcher.Invoke(()
                        =>
					{
						DXMessageBox.Show("Please add a vehicle to proceed.", "No Active Vehicle (02)",
							MessageBoxButton.OK, MessageBoxImage.Hand);
					});
					return Result.Failed;
                }
            });
        }
     #endregion
   #region EventNotifyUserAddedVinTwice
        /// <summary>
        /// Raised after CreateOrActivateLocation reactivates the location of a vehicle whose VIN
        /// the user chose to reuse.
        /// </summary>
        public event EventHandler<EventArgs> NotifyUserAddedVinTwice;
        /// <summary>
        /// Raises NotifyUserAddedVinTwice only when at least one handler is attached, passing the
        /// sender and arguments through unchanged.
        /// </summary>
        public void OnNotifyUserAddedVinTwice(object sender, EventArgs e)
        {
            if (NotifyUserAddedVinTwice != null)
                NotifyUserAddedVinTwice.Invoke(sender, e);
        }
		#endregion
	}
}
