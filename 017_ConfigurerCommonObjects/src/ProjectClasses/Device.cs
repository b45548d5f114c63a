/*
 * Represents one configurable device as a tree of parameter catalogues plus a communication
 * object, and reads and writes parameter and attribute values through that object. ReadParameters
 * and WriteParameters pick parameters and their attributes by access rights and change flags, hand
 * them to DeviceCommunication, and fold the results back into each parameter's IsChanged and
 * Status. A flat parameter list and two lookup maps keyed by communication id are built lazily
 * from RootParameterCatalogue on first use. Online, conflict and user-name changes are published
 * as events. The class is serialized with DataContract; OnDeserialized rebuilds the lazy state,
 * and VerifyPassword checks a password against the stored key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DataValidators;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.Options;
using Configurer.CommonObjects.ValueTypes;
using Jalmenex.Common.Tools.Logging;
using Jalmenex.Configuration;
using Enum = Configurer.CommonObjects.ValueTypes.Enum;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;
using Configurer.CommonObjects.Services;

namespace Configurer.CommonObjects.ProjectClasses
{
    /// <summary>
    /// IsReference = true makes the serializer keep object identity, so an instance reached more
    /// than once in the graph is written once and read back as one shared instance.
    /// </summary>
    [DataContract( IsReference = true )]
    public class Device : 
        IPasswordProtected,
        IParametersRepository
    {
        #region Public and Protected members

        /// <summary>
        /// Passed to every Retry.Do call below, together with a one-second TimeSpan.
        /// </summary>
        private const int NumberOfRetries = 3;

        /// <summary>
        /// These lazy fields are not serialized, so the constructor and OnDeserialized must both
        /// call LazyInitialization before anything reads them.
        /// </summary>
        [IgnoreDataMember]
        private Lazy<List<Parameter>> _allDeviceParameters;
        [IgnoreDataMember]
        private bool _isDeviceOnline;

        [IgnoreDataMember]
        private Lazy<Dictionary<object, IParametersCommunication>> _idToCommunication;

        [IgnoreDataMember]
        private Lazy<Dictionary<object, Parameter>> _comIdToParameter;

        /// <summary>
        /// Types the serializer may meet behind members declared as object, interfaces or base
        /// classes, such as Key, DeviceCommunication, the option list and the validators. The list
        /// is static and shared by all devices.
        /// </summary>
        public static readonly List<Type> KnownTypes = new List<Type>()
        {
            typeof(Device), 
            typeof(Parameter), 
            typeof(EnumValue), 
            typeof(Enum), 
            typeof(FixPoint),
            typeof(List<Enum>),
            typeof(System.Net.IPAddress),
            //group
            typeof(ParameterCatalogue),
            //attribute
            typeof(Attribute),
            typeof(AccessRights),
            typeof(ElementType),
            //GUID ID
            typeof(Guid),
            typeof(ErrorLevel),
            typeof(AttributeSharedRegister),
            //options:
            typeof(CommunicationOption),
            typeof(NetworkCommunicationOption),
            typeof(UARTCommunicationOption),
            typeof(CurrentIpAddressOption),
            typeof(CurrentTcpPortOption),
            typeof(CommunicationConfigurationOption),
            typeof(UniversalGatewayRoutesCountOption),
            typeof(UniversalGatewayRouteOption),
            typeof(UniversalGatewayModeOption),
            typeof(NetworkCommunicationConfigurationOption),
            typeof(TimeSettingsOption),
            typeof(AdditionalIdOption),
            typeof(ArchivingPeriodOption),
            typeof(ArchiveFilesAmountOption),
            typeof(ArchiveVolumeOption),
            typeof(ArchiveOption),
            //In order for the description to work, you must:
            typeof(List<IOption>),
            //AdditionalStatuses
            typeof(List<AdditionalStatus>),
            typeof(AdditionalStatus),
            //Validators
            typeof(NumericValidator<decimal>),
            typeof(NumericValidator<float>),
            typeof(NumericValidator<long>),
            typeof(NumericValidator<ulong>),
            typeof(NumericValidator<int>),
            typeof(NumericValidator<FixPoint>),
            typeof(NumericValidator<DateTime>),
            typeof(NumericValidator<TimeSpan>),
            typeof(BaseStringValidator),
            typeof(LinkedValueValidator),
            typeof(EnumValidator),
            //IDeviceAdvancedInfo
            typeof(IDeviceAdvancedInfo)
        };

        /// <summary>
        /// Merges extra types into the shared KnownTypes list, so it must run before those types
        /// are serialized or deserialized.
        /// </summary>
        public static void AddKnownTypes( IEnumerable<Type> knownTypes )
        {
            foreach ( var knownType in knownTypes )
            {
                // Skips types already present, so calling this twice with the same types leaves a
                // single entry for each.
                if ( !KnownTypes.Contains( knownType ) )
                {
                    KnownTypes.Add( knownType );
                }
            }
        }

        /// <summary>
        /// comDevice must not be null, because the DeviceCommunication setter dereferences it to
        /// set CurrentDevice.
        /// </summary>
        public Device( 
            ParameterCatalogue rootParameterCatalogue,
            IDeviceCommunication comDevice,
            string programName,
            IList<AdditionalStatus> additionalStatusCollection = null,
            object cryptoKey = null
            )
        {
            DeviceName = programName;
            UserDeviceName = programName;
            // A null catalogue becomes ParameterCatalogue.Empty, so the flattening and comparison
            // code always has a root to walk.
            RootParameterCatalogue = rootParameterCatalogue ?? ParameterCatalogue.Empty;
            DeviceCommunication = comDevice;
            DeviceCommunication.CurrentDevice = this;
            Id = Guid.NewGuid();
            // A null status collection becomes an empty list, so Statuses is never null after
            // construction.
            Statuses = additionalStatusCollection ?? new List<AdditionalStatus>();
            Key = cryptoKey;
            DeviceAdvancedInfos = new List<IDeviceAdvancedInfo>();

            // Without this the lazy fields stay null and AllDeviceParameters and both lookups
            // throw.
            LazyInitialization();
        }


        /// <summary>
        /// The whole tree is serialized here, while the flat list and lookup maps derived from it
        /// are rebuilt after loading.
        /// </summary>
        [DataMember]
        public ParameterCatalogue RootParameterCatalogue { get; private set; }
        /// <summary>
        /// Unique device id
        /// </summary>
        [DataMember]
        public Guid Id { get; private set; }

        [DataMember]
        public string DeviceName { get; private set; }

        private string _userDeviceName;

        /// <summary>
        /// The setter raises UserDeviceNameChanged on every assignment, even when the value is
        /// unchanged, and the event argument is always true.
        /// </summary>
        [DataMember]
        public string UserDeviceName 
        {
            get { return _userDeviceName; }
            set 
            {
                _userDeviceName = value;
                RaiseUserDeviceNameChanged();
            }
        }

        private IDeviceCommunication _deviceCommunication;

        /// <summary>
        /// The setter links the communication object back to this device, so any assignment,
        /// including one made while deserializing, rewires CurrentDevice; null cannot be assigned.
        /// </summary>
        [DataMember]
        public IDeviceCommunication DeviceCommunication
        {
            get { return _deviceCommunication; }
            set
            {
                _deviceCommunication = value;
                _deviceCommunication.CurrentDevice = this;
            }
        }

        /// <summary>
        /// Stays null only for a device deserialized without this member.
        /// </summary>
        [DataMember]
        public IList<AdditionalStatus> Statuses { get; private set; }

        [DataMember]
        public List<IDeviceAdvancedInfo> DeviceAdvancedInfos { get; set; }

        [IgnoreDataMember] 
        private bool _isDeviceConflict;

        public event EventHandler<bool> DeviceOnlineStatusChanged;
        public event EventHandler<bool> DeviceConflictStatusChanged;
        public event EventHandler<bool> UserDeviceNameChanged;

        /// <summary>
        /// Unlike UserDeviceName, the event fires only when the value actually changes; setting
        /// false twice raises it at most once.
        /// </summary>
        public bool IsDeviceOnline
        {
            get { return _isDeviceOnline; }
            set
            {
                if (_isDeviceOnline == value) return;
                _isDeviceOnline = value;
                RaiseDeviceOnlineStatusChanged();
            }
        }

         /// <summary>
         /// Same change-only rule as IsDeviceOnline; CheckParameterValuesForDifference sets both
         /// flags from the exceptions it catches.
         /// </summary>
         public bool IsDeviceConflict
        {
            get { return _isDeviceConflict; }
            set
            {
                if (_isDeviceConflict == value) return;
                _isDeviceConflict = value;
                RaiseDeviceConflictStatusChanged();
            }
        }

        /// <summary>
        /// Compare two <see cref="ParameterCatalogue">catalog</see> trees
        /// </summary>
        /// <param name="rootCatalogue"></param>
        /// <returns> Return if catalog trees are the same</returns>
        public bool CompareTrees( ParameterCatalogue rootCatalogue )
        {
            // Any exception thrown during the walk, for example from an equality check, yields
            // false instead of propagating.
            try
            {
                // A null tree on either side is never equal, so two devices without catalogues do
                // not match.
                if ( RootParameterCatalogue == null || rootCatalogue == null ) return false;
                if ( !RootParameterCatalogue.Id.Equals( rootCatalogue.Id ) ) return false;
                // Counts are checked first, so the index-based pairing below never reads past the
                // end of either list.
                if ( RootParameterCatalogue.Parameters.Count != rootCatalogue.Parameters.Count ||
                    RootParameterCatalogue.SubCatalogues.Count != rootCatalogue.SubCatalogues.Count ) return false;
                // Parameters are matched by position, not by id: roots holding P1,P2 and P2,P1
                // compare slot 0 against slot 0, so the same parameters in a different order can
                // fail.
                if ( !CompareParameters( RootParameterCatalogue.Parameters, rootCatalogue.Parameters ) ) return false;
                //catalog compare

                return
                    !rootCatalogue.SubCatalogues.Where(
                        ( catalog, i ) => !CompareCatalogues( RootParameterCatalogue.SubCatalogues[i], catalog ) ).Any();
            }
            catch ( Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// compare two <see cref="ParameterCatalogue">catalog</see> trees 
        /// </summary>
        /// <param name="catalogOne"></param>
        /// <param name="catalogueTwo"></param>
        /// <returns>return if catalog trees are same</returns>
        bool CompareCatalogues( ParameterCatalogue catalogOne, ParameterCatalogue catalogueTwo )
        {
            //Comparacion de ID
            if ( !catalogOne.Id.Equals( catalogueTwo.Id ) ) return false;

            //Comparacion de subgrupos
             if(catalogOne.SubCatalogues.Count != catalogueTwo.SubCatalogues.Count) return false;

            //Comparacion de cantidad de parametros y atributos compartidos
            if ( !CompareParameters( catalogOne.Parameters, catalogueTwo.Parameters ) ) return false;
            //Comparacion de subgrupos y llamada la metodo que compara estructura

            return
                !catalogOne.SubCatalogues.Where(
                    ( catalog, i ) => !CompareCatalogues( catalog, catalogueTwo.SubCatalogues[i] ) ).Any();
        }

        /// <summary>
        /// Position-wise structural check that relies on Parameter.ParameterTypeEquality for each
        /// pair; it does not compare current values.
        /// </summary>
        bool CompareParameters( IList<Parameter> groupOne, IList<Parameter> groupTwo )
        {
            // This count check is the only size check between the parameter lists of nested
            // catalogues, because CompareCatalogues compares only sub-catalogue counts before
            // calling here.
            if ( groupOne.Count != groupTwo.Count ) return false;
            //Comparacion de atributos compartidos (el de attributo)
            return !groupOne.Where( ( t, i ) => !t.ParameterTypeEquality( groupTwo[i] ) ).Any();
        }

        void RaiseDeviceOnlineStatusChanged()
        {
            // The handler receives the new flag value as its argument.
            if (DeviceOnlineStatusChanged != null) DeviceOnlineStatusChanged(this, IsDeviceOnline);
        }

        void RaiseDeviceConflictStatusChanged()
        {
            if (DeviceConflictStatusChanged != null) DeviceConflictStatusChanged(this, IsDeviceConflict);
        }

        void RaiseUserDeviceNameChanged()
        {
            if (UserDeviceNameChanged != null) UserDeviceNameChanged(this, true);
        }


        #endregion

        #region Private members

        /// <summary>
        /// Each Lazy runs its factory once, on first access to Value; later changes to
        /// RootParameterCatalogue are not reflected until this method runs again.
        /// </summary>
        void LazyInitialization()
        {
            _allDeviceParameters = new Lazy<List<Parameter>>( GetAllParameters );
            _idToCommunication = new Lazy<Dictionary<object, IParametersCommunication>>( IdToComminicationInitilize );
            _comIdToParameter = new Lazy<Dictionary<object, Parameter>>(ComIdToParameter);
        }
		
		#endregion

        #region Data reading and writing


        /// <summary>
        /// Updates the device state with the current interface data
        /// </summary>
        public async Task<ReadWriteResult> ReadParameters(IReadOnlyList<Parameter> parameters = null)
        {
            // Reads only parameters that have communication data and Read or ReadWrite rights,
            // then does the same for their attributes in a second call, merging both outcomes into
            // one ReadWriteResult.
            const string methodName = "ReadParameters";
            var type = GetType();
            var sw = new Stopwatch();
            sw.Start();
            JalmenexLogging.LogMethodStartingFinished(type, methodName, "");
            try
            {
                // A null or empty argument means every parameter of the device.
                var parametersToUpdate = (parameters != null) && parameters.Any() ? parameters : AllDeviceParameters;

                // The filtered sequence is deferred, so the Where is evaluated again each time
                // Retry.Do invokes the lambda.
                var result = await Retry.Do(() => DeviceCommunication.UpdateParameters(parametersToUpdate.Where(par =>
                                                                par.CommunicationParameters != null && 
                                                                (par.AccessRights == AccessRights.Read || par.AccessRights == AccessRights.ReadWrite))),
                                          TimeSpan.FromSeconds(1), NumberOfRetries);

                // Only successfully read values clear the change flag and status; an updated
                // parameter whose value has an error keeps both.
                foreach (var parameter in result.UpdatedParameters.Where(e => !e.IsValueError))
                {
                    parameter.IsChanged = false;
                    parameter.Status = null;
                }

                // Failed parameters are marked with ErrorStatus so the state shows in the device's
                // parameter status.
                foreach (var parameter in result.FailedParameters)
                {
                    parameter.Status = new ErrorStatus();
                }

                // Attributes are taken from every selected parameter, even one with no
                // communication data; a parameter without attributes adds none.
                var atts = new List<Attribute>();
                foreach (var group in parametersToUpdate)
                {
                    atts.AddRange(group.Attributes ?? Enumerable.Empty<Attribute>());
                }

                // Only attributes that can be read and have communication data are requested; with
                // none, the attribute call is skipped and the parameter result is returned as is.
                var attsWithCommunication = atts.FindAll(att =>
                                   att.CommunicationParameters != null &&
                                   (att.AccessRights == AccessRights.Read || att.AccessRights == AccessRights.ReadWrite));

                if (attsWithCommunication.Any())
                {
                    // Owners are passed alongside the attributes: only parameters with at least
                    // one attribute that has communication data.
                    var paramsWithAtts =
                        parametersToUpdate.
                        Where(parameter => parameter.Attributes != null).
                        Where(parameter => parameter.Attributes.Any(attribute => attribute.CommunicationParameters != null)).
                        ToList();

                    // Runs after the parameter read has finished, so the two device calls never
                    // overlap.
                    var attResult = await Retry.Do(() => DeviceCommunication.UpdateAttributes(attsWithCommunication, paramsWithAtts), TimeSpan.FromSeconds(1), NumberOfRetries);

                    // Attribute results overwrite the attribute lists of the parameter result;
                    // updated attributes with value errors are dropped from the returned list.
                    result.UpdatedAttributes = attResult.UpdatedAttributes.Where(e => !e.IsValueError).ToList();
                    result.FailedAttributes = attResult.FailedAttributes;
                    // The overall status becomes Fail if the attribute read failed; otherwise the
                    // parameter read's status is kept.
                    result.Status = attResult.Status == ReadWriteStatus.Fail ? attResult.Status : result.Status;

                    // A successful attribute clears an ErrorStatus on its owner, so a parameter
                    // that failed its own read above but has an attribute updated here ends with a
                    // null Status.
                    foreach (var attribute in attResult.UpdatedAttributes.Where(e => !e.IsValueError))
                    {
                        attribute.IsChanged = false;
                        // The owner is the first selected parameter whose Attributes contains this
                        // attribute.
                        var param = parametersToUpdate.FirstOrDefault(p => p.Attributes.Contains(attribute));
                        if (param?.Status is ErrorStatus)
                        {
                            param.Status = null;
                        }
                    }

                    // A failed attribute marks its owning parameter with ErrorStatus even if the
                    // parameter itself was read successfully.
                    foreach (var failedAttribute in attResult.FailedAttributes)
                    {
                        var param = parametersToUpdate.FirstOrDefault(p => p.Attributes.Contains(failedAttribute));
                        if (param != null)
                            param.Status = new ErrorStatus();
                    }
                }

                return result;
            }
            catch (AggregateException aggregateException)
            {
                // The first inner DeviceOfflineException or DeviceConflictException found is
                // thrown on its own, so callers can catch those types directly rather than an
                // AggregateException.
                foreach (var exception in aggregateException.InnerExceptions)
                {
                    if (exception is DeviceOfflineException)
                        throw exception;

                    if (exception is DeviceConflictException)
                        throw exception;
                }
                // Any other aggregate failure is logged with the device address and rethrown
                // unchanged.
                JalmenexLogging.LogInfoException(type, methodName, DeviceCommunication.Address, aggregateException, "");
                throw;
            }
            finally
            {
                // Runs on success and on every exception path, so each call logs its finish and
                // elapsed time exactly once.
                JalmenexLogging.LogMethodStartingFinished(type, methodName, "", false);
                sw.Stop();
                JalmenexLogging.LogElapsedTime(type, methodName, sw.Elapsed);
            }

        }

        public async Task<ReadWriteResult> WriteParameters(IReadOnlyList<Parameter> parameters = null)
        {
            // Writes changed, writable parameters first and then changed, writable attributes,
            // mirroring ReadParameters, but refuses to start when a changed value is invalid.
            const string methodName = "WriteParameters";
            var type = GetType();
            var sw = new Stopwatch();
            sw.Start();
            JalmenexLogging.LogMethodStartingFinished(type, methodName, "");
            try
            {
                // A null or empty argument means every parameter of the device.
                var parametersToWrite = ( parameters != null ) && parameters.Any() ? parameters : AllDeviceParameters;

                // Checked before any communication, so nothing is written when even one changed
                // parameter holds an invalid value; unchanged invalid parameters do not block the
                // write.
                if (parametersToWrite.Any(param => param.IsValueError && param.IsChanged))
                {
                    throw new ParameterErrorValueException();
                }

                // Used as the result when no parameter is marked changed, so the attribute step
                // below can still fill it in.
                var result = new ReadWriteResult(new List<Parameter>(), "");

                // With no changed parameter the device write is skipped entirely, but changed
                // attributes are still written below.
                if (parametersToWrite.Any(param => param.IsChanged))
                {
                    // Any access right other than Read and None is treated as writable, so
                    // ReadWrite parameters are included.
                    result = await Retry.Do(() => DeviceCommunication.WriteParameters(parametersToWrite.Where(par =>
                                                                    par.CommunicationParameters != null && par.IsChanged
                                                        && !(par.AccessRights == AccessRights.Read || par.AccessRights == AccessRights.None))),
                                                TimeSpan.FromSeconds(1), NumberOfRetries);

                    // Unlike the read path, every updated parameter is reset here, with no
                    // value-error filter.
                    foreach (var parameter in result.UpdatedParameters)
                    {
                        parameter.IsChanged = false;
                        parameter.Status = null;
                    }

                    foreach (var parameter in result.FailedParameters)
                    {
                        parameter.Status = new ErrorStatus();
                    }
                }

                // Attributes are gathered from every selected parameter, whether or not it
                // changed; a parameter with null Attributes adds none.
                var atts = new List<Attribute>();
                foreach (var group in parametersToWrite)
                {
                    atts.AddRange(group.Attributes ?? Enumerable.Empty<Attribute>());
                }

                // Only attributes that are changed, writable and have communication data are sent.
                var attsWithCommunication = atts.FindAll(att =>
                                   att.CommunicationParameters != null && att.IsChanged
                                                && !(att.AccessRights == AccessRights.Read || att.AccessRights == AccessRights.None));

                // Skipped when no attribute qualifies, leaving the parameter result as returned.
                if (attsWithCommunication.Any())
                {
                    var paramsWithAtts =
                        parametersToWrite.
                        Where(parameter => parameter.Attributes != null).
                        Where(parameter => parameter.Attributes.Any(attribute => attribute.CommunicationParameters != null)).
                        ToList();

                    // Runs only after the parameter write has completed.
                    var attResult = await Retry.Do(() => DeviceCommunication.WriteAttributes(attsWithCommunication, paramsWithAtts), TimeSpan.FromSeconds(1), NumberOfRetries);

                    result.UpdatedAttributes = attResult.UpdatedAttributes.Where(e => !e.IsValueError).ToList();
                    result.FailedAttributes = attResult.FailedAttributes;
                    // A failed attribute write makes the overall status Fail; otherwise the
                    // parameter write status stays.
                    result.Status = attResult.Status == ReadWriteStatus.Fail ? attResult.Status : result.Status;

                    // As in ReadParameters, a successful attribute clears ErrorStatus on its first
                    // owning parameter, and a failed one sets it.
                    foreach (var attribute in attResult.UpdatedAttributes.Where(e => !e.IsValueError))
                    {
                        attribute.IsChanged = false;
                        var param = parametersToWrite.FirstOrDefault(p => p.Attributes.Contains(attribute));
                        if (param?.Status is ErrorStatus)
                        {
                            param.Status = null;
                        }
                    }

                    foreach (var failedAttribute in attResult.FailedAttributes)
                    {
                        var param = parametersToWrite.FirstOrDefault(p => p.Attributes.Contains(failedAttribute));
                        if (param != null)
                            param.Status = new ErrorStatus();
                    }
                }

                return result;
            }
            catch (AggregateException aggregateException)
            {
                // Offline and conflict errors escape as themselves; anything else is logged with
                // the device address and rethrown as the aggregate.
                foreach (var exception in aggregateException.InnerExceptions)
                {
                    if (exception is DeviceOfflineException)
                        throw exception;

                    if (exception is DeviceConflictException)
                        throw exception;
                }
                JalmenexLogging.LogInfoException(type, methodName, DeviceCommunication.Address, aggregateException, "");
                throw;
            }
            finally
            {
                JalmenexLogging.LogMethodStartingFinished(type, methodName, "", false);
                sw.Stop();
                JalmenexLogging.LogElapsedTime(type, methodName, sw.Elapsed);
            }
        }

        #endregion

        #region Data reading and writing

        /// <summary>
        /// Re-reads readonly parameters and compares values
        /// </summary>
        public async Task CheckParameterValuesForDifference()
        {
            // Offline and conflict errors are turned into the device flags instead of propagating;
            // any other exception is logged and rethrown.
            try
            {
                // Checks only read-only parameters with communication data and no value error, and
                // leaves out any parameter carrying a CommunicationConfigurationOption.
                var parametersToCheck = AllDeviceParameters.Where(par => par.CommunicationParameters != null
                    && par.AccessRights == AccessRights.Read
                        && !par.IsValueError && !par.Options.OfType<CommunicationConfigurationOption>().Any());

                // A single call with no Retry.Do, so one failure reaches the catch blocks below
                // directly.
                var readResult = await this.DeviceCommunication.ReadParametersValues(parametersToCheck);
                // The result maps each parameter to the value now read from the device.
                foreach (var param in readResult.Keys)
                {
                    // A stored value that differs from the device value marks the parameter
                    // changed with EditedStatus; a null stored Value throws here and is logged and
                    // rethrown by the last catch.
                    if (!param.Value.Equals(readResult[param]))
                    {
                        param.IsChanged = true;
                        param.Status = new EditedStatus();
                    }
                }

            }
            catch (DeviceConflictException e)
            {
                // A conflict reported with IsMxDevice set clears the conflict flag and marks the
                // device offline instead.
                if (e.IsMxDevice)
                {
                    IsDeviceConflict = false;
                    IsDeviceOnline = false;
                    return;
                }
                // Any other conflict only sets the conflict flag; the online flag is left as it
                // was.
                IsDeviceConflict = true;
            }
            catch (DeviceOfflineException)
            {
                // Marks the device offline, raising DeviceOnlineStatusChanged only if it was
                // online.
                IsDeviceOnline = false;
            }
            catch (Exception e)
            {
                JalmenexLogging.LogErrorException(typeof(Device), "CheckParameterValuesForDifference", "", e);
                throw;
            }
        }

        #endregion

        #region IParameterRepository implementation

        /// <summary>
        /// Returns all parameters stored in the device
        /// </summary>
        public IReadOnlyList<Parameter> AllDeviceParameters
        {
            // Built once from the catalogue tree on first access and then reused.
            get { return _allDeviceParameters.Value; }
        }

        private List<Parameter> GetAllParameters()
        {
            return GetAllParameters( RootParameterCatalogue );
        }

        /// <summary>
        /// Flattens depth first: a catalogue's own parameters come before those of its
        /// sub-catalogues. Root {P1} with sub-catalogue A {P2}, A's child {P3} and sibling B {P4}
        /// gives P1, P2, P3, P4.
        /// </summary>
        private static List<Parameter> GetAllParameters( ParameterCatalogue parameterCatalogue )
        {
            var result = new List<Parameter>();
            result.AddRange( parameterCatalogue.Parameters );
            foreach ( var catalogue in parameterCatalogue.SubCatalogues )
            {
                result.AddRange( GetAllParameters( catalogue ) );
            }

            return result;
        }

        /// <summary>
        /// Building the map throws if two parameters share a communication id. Every duplicate is
        /// logged first, and only then is a single ArgumentException raised, so one run reports
        /// every clash. A parameter with null CommunicationParameters is skipped.
        /// </summary>
        private Dictionary<object,IParametersCommunication> IdToComminicationInitilize()
        {
            // Maps each communication id to that parameter's communication object.
            var result = new Dictionary<object,IParametersCommunication>();

            // A snapshot of the list used only to find the already stored parameter for the log
            // message.
            var allDeviceParametersList = AllDeviceParameters.ToList();
            var isThereIdError = false;

            // Iteration follows the flattened order, so on a duplicate the parameter met first is
            // the one already in the map.
            foreach (var param in AllDeviceParameters.Where(p => p.CommunicationParameters != null))
            {
                try
                {
                    // Dictionary.Add throws ArgumentException on a repeated key, which is how
                    // duplicates are detected.
                    result.Add(param.CommunicationParameters.Id, param.CommunicationParameters);
                }
                catch (ArgumentException)
                {
                    isThereIdError = true;
                    // Finds the earlier parameter with the same id, the one whose entry is already
                    // stored.
                    var existedParam = allDeviceParametersList.First(p => p.CommunicationParameters != null && p.CommunicationParameters.Id.Equals(param.CommunicationParameters.Id));

                    JalmenexLogging.LogErrorMessage(typeof(Device), "IdToComminicationInitilize", param.CommunicationParameters.Id.ToString()
                        , $"Same id {param.FullName} - {param.CommunicationParameters.Id} with {existedParam.FullName}");
                }
            }

            // Thrown from inside the Lazy factory, so it surfaces on the first
            // GetParameterCommunicationById call; Lazy caches the exception and later lookups
            // rethrow it.
            if (isThereIdError)
                throw new ArgumentException("ID already exist");

            return result;
        }

        /// <summary>
        /// Returns null for an unknown id; the first call builds the map and can throw
        /// ArgumentException when ids repeat, and a null id makes ContainsKey throw.
        /// </summary>
        public IParametersCommunication GetParameterCommunicationById( object id )
        {
            if ( !_idToCommunication.Value.ContainsKey( id ) )
            {
                return null;
            }
            return _idToCommunication.Value[id];
        }

        


        /// <summary>
        /// Same build as IdToComminicationInitilize, but mapping each communication id to its
        /// Parameter, with the same log-every-clash-then-throw behaviour.
        /// </summary>
        Dictionary<object, Parameter> ComIdToParameter()
        {
            var result = new Dictionary<object,Parameter>();

            var isThereIdError = false;
            foreach (var p in AllDeviceParameters.Where(q => q.CommunicationParameters != null))
            {
                try
                {
                    result.Add(p.CommunicationParameters.Id, p);
                }
                catch (ArgumentException)
                {
                    isThereIdError = true;
                    // The clashing parameter already stored is read straight from result, since
                    // the first one with this id was added there.
                    JalmenexLogging.LogErrorMessage(typeof(Device), "ComIdToParameter", p.CommunicationParameters.Id.ToString()
                        , $"Same id {p.FullName} - {p.CommunicationParameters.Id} with {result[p.CommunicationParameters.Id].FullName}");
                }
            }

            // Like the other map, this exception is cached by its Lazy and resurfaces on every
            // later lookup.
            if (isThereIdError)
                throw new ArgumentException("ID already exist");

            return result;
        }

        /// <summary>
        /// Looks up by communication.Id, not by instance, so any communication object with a
        /// matching Id finds the parameter; unknown ids return null.
        /// </summary>
        public Parameter GetParameterByCommunication(IParametersCommunication communication)
        {
            if (!_comIdToParameter.Value.ContainsKey(communication.Id))
            {
                return null;
            }
            return _comIdToParameter.Value[communication.Id];
        }

        #endregion


        #region Object
        /// <summary>
        /// Device Name
        /// </summary>
        public override string ToString()
        {
            // Uses DeviceName, not the user-editable UserDeviceName.
            return DeviceName;
        }

        /// <summary>
        /// Two devices are equal when their communication objects have the same runtime type and
        /// are equal, and both have catalogue trees that CompareTrees accepts.
        /// </summary>
        public override bool Equals( object obj )
        {
            // Null and objects of other types are never equal to a device.
            var otherDevice = obj as Device;
            if ( otherDevice == null )
                return false;
            // The runtime type check comes first, so the communication Equals below only compares
            // objects of the same concrete type.
            if ( DeviceCommunication.GetType() != otherDevice.DeviceCommunication.GetType() ) return false;

            // Both catalogue roots must be present, so devices without a tree are never equal,
            // even to themselves.
            return DeviceCommunication.Equals( otherDevice.DeviceCommunication )
                   && otherDevice.RootParameterCatalogue != null && RootParameterCatalogue != null
                   && CompareTrees( otherDevice.RootParameterCatalogue );
        }

        /// <summary>
        /// The hash uses only the runtime type of the communication object (0 without one), which
        /// Equals also requires to match, so two equal devices always have the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return DeviceCommunication?.GetType().GetHashCode() ?? 0;
        }
        #endregion

       
        #region Cryptography
        /// <summary>
        /// The field itself is serialized, so the stored password data travels with the device.
        /// </summary>
        [DataMember]
        private object _key;

        /// <summary>
        /// Any non-null value marks the device as password protected; VerifyPassword expects it to
        /// hold a byte array.
        /// </summary>
        public object Key
        {
            get { return _key; }
            set {  _key = value; }
        }

        public bool IsPasswordProtected
        {
            // A null key means no password is required.
            get { return _key != null; }
        }

        /// <summary>
        /// Returns false instead of throwing on any error, including a key that is null or not a
        /// byte array, or a missing password service.
        /// </summary>
        public bool VerifyPassword(string password)
        {
            try
            {
                var crypt = new Jalmenex.Common.Tools.Crypto.CryptoService();
                // The cast requires _key to hold a byte array; any other type lands in the catch
                // and yields false.
                var result = crypt.VerifyPassword(password, (byte[])_key);
                // The password is stored as the session password whether or not it matched, since
                // this runs before the result is returned; a service lookup failure turns even a
                // correct password into false.
                DeviceCommunication.GetService<IPasswordService>().CurrentSessionPassword = password;
                return result;
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Not serialized, so a loaded device always starts with IsLocked false.
        /// </summary>
        [IgnoreDataMember]
        public bool IsLocked { get; set; }

        #endregion


        /// <summary>
        /// DataContract deserialization does not run the constructor, so the lazy state and
        /// back-links set there have to be restored here.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Rebuilds the three Lazy fields, which were skipped as IgnoreDataMember.
            LazyInitialization();

            // Keeps an existing back-link and only fills it in when the communication object has
            // none.
            if (DeviceCommunication.CurrentDevice == null)
            {
                DeviceCommunication.CurrentDevice = this;
            }
            // A device stored without a user name shows its program name instead; the field is set
            // directly, so no UserDeviceNameChanged event is raised.
            if (string.IsNullOrEmpty(_userDeviceName))
            {
                _userDeviceName = DeviceName;
            }
        }
    }
}
