/*
 * Implements several backend API interfaces as thin HTTP client classes that turn each method call
 * into a request through Refit's request builder. Every method packs its arguments, in declared
 * order, into an object array. It then asks the stored IRequestBuilder for the request function of
 * the interface method with the same name and parameter type list, calls that function with the
 * shared HttpClient and the array, and casts the returned object to the declared Task type. The
 * classes keep no state beyond the client and builder given to their constructors, so their
 * methods may be called in any order. Every interface member is implemented twice, once as a
 * public method and once as an explicit interface method, and both have identical bodies.
 */
#pragma warning disable
#nullable enable

namespace Refit.Implementation
{
    /// <summary>
    /// ExcludeFromCodeCoverage keeps these classes out of coverage reports, DebuggerNonUserCode
    /// lets the debugger step over their members, and EditorBrowsable(Never) hides them from editor
    /// completion lists. The nested classes are private, so code outside Generated can use them
    /// only through the interfaces they implement.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::SELRANEX.NetRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude = true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal static class Generated
    {
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::SELRANEX.NetRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude = true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private sealed partial class SELRANEXNetServicesBackendApiModelARBIPersonalMessages
            : global::SELRANEX.Net.Services.Backend.ApiModel.ARB.IPersonalMessages
        {
            /// <summary>
            /// The builder that maps an interface method name and its parameter types to a function
            /// that sends the matching HTTP request. It is assigned once in the constructor and
            /// shared by every method of this class.
            /// </summary>
            readonly global::Refit.IRequestBuilder requestBuilder;
            /// <summary>
            /// The HttpClient passed to every request function this class runs. It is read-only and
            /// set only by the constructor, so all calls on one instance go through the same
            /// client.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Stores both collaborators without checking them. A null builder is not caught here;
            /// it only surfaces as a NullReferenceException on the first API call.
            /// </summary>
            public SELRANEXNetServicesBackendApiModelARBIPersonalMessages(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                // The two assignments are independent of each other, so their order has no effect.
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::SELRANEX.Net.Services.Backend.ApiModel.ARB.PersonalMessage>> GetPersonalMessagesAsync()
            {
                // GetPersonalMessagesAsync takes no parameters, so the argument array is empty,
                // matching the empty type list passed to the builder below.
                var arguments = new object[] {};
                // The builder looks up the interface method named GetPersonalMessagesAsync with no
                // parameters and returns a function that takes the client and the argument array
                // and yields an object. The cast to Task of List of PersonalMessage throws
                // InvalidCastException if that object has any other type, so the name string, the
                // type list and the cast must all agree with the interface declaration.
                return (global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::SELRANEX.Net.Services.Backend.ApiModel.ARB.PersonalMessage>>)requestBuilder.BuildRestResultFuncForMethod("GetPersonalMessagesAsync", System.Array.Empty<global::System.Type>())(Client, arguments);
            }
            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::SELRANEX.Net.Services.Backend.ApiModel.ARB.PersonalMessage> GetPersonalMessageAsync(int id)
            {
                // The int id is boxed into the array at position 0, which pairs it with
                // typeof(int) at position 0 of the type list. For example, id 42 gives the array
                // {42}.
                var arguments = new object[] {id};
                // The type list selects the GetPersonalMessageAsync that takes a single int. How
                // id ends up in the request is decided by the attributes on the interface method,
                // not by this class.
                return (global::System.Threading.Tasks.Task<global::SELRANEX.Net.Services.Backend.ApiModel.ARB.PersonalMessage>)requestBuilder.BuildRestResultFuncForMethod("GetPersonalMessageAsync", new global::System.Type[] { typeof(int) })(Client, arguments);
            }
            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::SELRANEX.Net.Services.Backend.ApiModel.ARB.PersonalMessage> MarkAsReadAsync(int id, string dummy)
            {
                // Order matters here: id goes first and dummy second, matching typeof(int) then
                // typeof(string). Swapping the entries in either array would pair each value with
                // the wrong parameter. A null dummy is simply stored as a null element.
                var arguments = new object[] {id, dummy};
                // The task resolves to the PersonalMessage read from the response, not to an
                // ApiResponse wrapper, so callers get only the deserialized content.
                return (global::System.Threading.Tasks.Task<global::SELRANEX.Net.Services.Backend.ApiModel.ARB.PersonalMessage>)requestBuilder.BuildRestResultFuncForMethod("MarkAsReadAsync", new global::System.Type[] { typeof(int), typeof(string) })(Client, arguments);
            }
            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::SELRANEX.Net.Services.Backend.ApiModel.ARB.PersonalMessage> MarkAsUnreadAsync(int id, string dummy)
            {
                // Same shape as MarkAsReadAsync: for id 7, the array is {7, dummy}, with the int
                // boxed.
                var arguments = new object[] {id, dummy};
                // Only the method name string differs from MarkAsReadAsync. A mistyped name here
                // compiles fine and fails only at run time, when the builder finds no interface
                // method with that name.
                return (global::System.Threading.Tasks.Task<global::SELRANEX.Net.Services.Backend.ApiModel.ARB.PersonalMessage>)requestBuilder.BuildRestResultFuncForMethod("MarkAsUnreadAsync", new global::System.Type[] { typeof(int), typeof(string) })(Client, arguments);
            }
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::SELRANEX.Net.Services.Backend.ApiModel.ARB.PersonalMessage>> global::SELRANEX.Net.Services.Backend.ApiModel.ARB.IPersonalMessages.GetPersonalMessagesAsync()
            {
                // Explicit interface implementation. Calls made through an IPersonalMessages
                // reference land here rather than on the public method above, but they build
                // exactly the same request.
                var arguments = new object[] {};
                // Keep this body in step with the public GetPersonalMessagesAsync. Both resolve
                // the same interface method, so any change to the name, type list or cast must be
                // made in both places.
                return (global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::SELRANEX.Net.Services.Backend.ApiModel.ARB.PersonalMessage>>)requestBuilder.BuildRestResultFuncForMethod("GetPersonalMessagesAsync", System.Array.Empty<global::System.Type>())(Client, arguments);
            }
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::SELRANEX.Net.Services.Backend.ApiModel.ARB.PersonalMessage> global::SELRANEX.Net.Services.Backend.ApiModel.ARB.IPersonalMessages.GetPersonalMessageAsync(int id)
            {
                // Mirrors the public GetPersonalMessageAsync: id alone, boxed at position 0.
                var arguments = new object[] {id};
                // Identical lookup to the public overload, so interface callers and direct callers
                // of this class reach the same request function.
                return (global::System.Threading.Tasks.Task<global::SELRANEX.Net.Services.Backend.ApiModel.ARB.PersonalMessage>)requestBuilder.BuildRestResultFuncForMethod("GetPersonalMessageAsync", new global::System.Type[] { typeof(int) })(Client, arguments);
            }
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::SELRANEX.Net.Services.Backend.ApiModel.ARB.PersonalMessage> global::SELRANEX.Net.Services.Backend.ApiModel.ARB.IPersonalMessages.MarkAsReadAsync(int id, string dummy)
            {
                // Explicit IPersonalMessages.MarkAsReadAsync, with the same array order as the
                // public method: id first, then dummy.
                var arguments = new object[] {id, dummy};
                // Must carry the same name string and the same int-then-string type list as the
                // public MarkAsReadAsync, or the two entry points would send different requests.
                return (global::System.Threading.Tasks.Task<global::SELRANEX.Net.Services.Backend.ApiModel.ARB.PersonalMessage>)requestBuilder.BuildRestResultFuncForMethod("MarkAsReadAsync", new global::System.Type[] { typeof(int), typeof(string) })(Client, arguments);
            }
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::SELRANEX.Net.Services.Backend.ApiModel.ARB.PersonalMessage> global::SELRANEX.Net.Services.Backend.ApiModel.ARB.IPersonalMessages.MarkAsUnreadAsync(int id, string dummy)
            {
                // Explicit IPersonalMessages.MarkAsUnreadAsync, packing id then dummy like its
                // public twin.
                var arguments = new object[] {id, dummy};
                // Resolves MarkAsUnreadAsync by name and by the (int, string) parameter list, then
                // casts the result to Task of PersonalMessage.
                return (global::System.Threading.Tasks.Task<global::SELRANEX.Net.Services.Backend.ApiModel.ARB.PersonalMessage>)requestBuilder.BuildRestResultFuncForMethod("MarkAsUnreadAsync", new global::System.Type[] { typeof(int), typeof(string) })(Client, arguments);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::SELRANEX.NetRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude = true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private sealed partial class SELRANEXNetServicesBackendApiModelBARIBar
            : global::SELRANEX.Net.Services.Backend.ApiModel.BAR.IBar
        {
            /// <summary>
            /// Per-instance request builder for the IBar methods, set once by the constructor
            /// below.
            /// </summary>
            readonly global::Refit.IRequestBuilder requestBuilder;
            /// <summary>
            /// Shared HttpClient handed to the DeleteRegistrationAsync request function.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Stores the client and builder without validation, in the same way as the other
            /// classes in Generated.
            /// </summary>
            public SELRANEXNetServicesBackendApiModelBARIBar(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>> DeleteRegistrationAsync()
            {
                // DeleteRegistrationAsync has no parameters, so the array is empty to match the
                // empty type list.
                var arguments = new object[] {};
                // The declared result is an ApiResponse wrapping Task, so the caller receives the
                // response object itself, whose status and headers can be inspected, rather than a
                // deserialized body.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>>)requestBuilder.BuildRestResultFuncForMethod("DeleteRegistrationAsync", System.Array.Empty<global::System.Type>())(Client, arguments);
            }
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>> global::SELRANEX.Net.Services.Backend.ApiModel.BAR.IBar.DeleteRegistrationAsync()
            {
                // Explicit IBar implementation with the same empty argument array as the public
                // method.
                var arguments = new object[] {};
                // Same name and empty type list as the public DeleteRegistrationAsync, so both
                // entry points share one request definition.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>>)requestBuilder.BuildRestResultFuncForMethod("DeleteRegistrationAsync", System.Array.Empty<global::System.Type>())(Client, arguments);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::SELRANEX.NetRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude = true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private sealed partial class SELRANEXNetServicesBackendApiModelDatalabIDatalab
            : global::SELRANEX.Net.Services.Backend.ApiModel.Datalab.IDatalab
        {
            /// <summary>
            /// Request builder used only by the IDatalab method of this class.
            /// </summary>
            readonly global::Refit.IRequestBuilder requestBuilder;
            /// <summary>
            /// HttpClient passed to every GetDatasetsAsync request.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Plain constructor that records the client and builder, with no checks.
            /// </summary>
            public SELRANEXNetServicesBackendApiModelDatalabIDatalab(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::SELRANEX.Net.Services.Backend.ApiModel.Datalab.DataSet>> GetDatasetsAsync()
            {
                // No parameters, so the argument array is empty.
                var arguments = new object[] {};
                // Looks up GetDatasetsAsync with no parameters and casts the resulting object to
                // Task of List of DataSet. Any mismatch between this cast and the interface's
                // return type shows up as InvalidCastException at call time.
                return (global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::SELRANEX.Net.Services.Backend.ApiModel.Datalab.DataSet>>)requestBuilder.BuildRestResultFuncForMethod("GetDatasetsAsync", System.Array.Empty<global::System.Type>())(Client, arguments);
            }
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::SELRANEX.Net.Services.Backend.ApiModel.Datalab.DataSet>> global::SELRANEX.Net.Services.Backend.ApiModel.Datalab.IDatalab.GetDatasetsAsync()
            {
                // Explicit IDatalab implementation, called when the object is used through its
                // interface.
                var arguments = new object[] {};
                // Duplicates the public body exactly; both must name the same method and the same
                // empty type list.
                return (global::System.Threading.Tasks.Task<global::System.Collections.Generic.List<global::SELRANEX.Net.Services.Backend.ApiModel.Datalab.DataSet>>)requestBuilder.BuildRestResultFuncForMethod("GetDatasetsAsync", System.Array.Empty<global::System.Type>())(Client, arguments);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::SELRANEX.NetRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude = true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private sealed partial class SELRANEXNetServicesBackendApiModelKBDIKlantBeeld
            : global::SELRANEX.Net.Services.Backend.ApiModel.KBD.IKlantBeeld
        {
            /// <summary>
            /// Request builder for the seven IKlantBeeld methods; all of them share this one
            /// instance.
            /// </summary>
            readonly global::Refit.IRequestBuilder requestBuilder;
            /// <summary>
            /// HttpClient shared by all seven IKlantBeeld request functions.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Records the client and builder; nothing is fetched or prepared until a method is
            /// called.
            /// </summary>
            public SELRANEXNetServicesBackendApiModelKBDIKlantBeeld(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.KotKlantbeeldDto>> GetKotKlantbeeldAsync(string peildatum)
            {
                // The peildatum string is passed through unchanged. This class neither parses nor
                // formats it, so its format is entirely the caller's choice.
                var arguments = new object[] {peildatum};
                // Looks up GetKotKlantbeeldAsync by name and the single-string type list. The
                // result is cast to Task of ApiResponse of KotKlantbeeldDto, so the caller gets
                // the response wrapper rather than only the DTO.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.KotKlantbeeldDto>>)requestBuilder.BuildRestResultFuncForMethod("GetKotKlantbeeldAsync", new global::System.Type[] { typeof(string) })(Client, arguments);
            }
            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.OntvangenToeslagenDtoModel>> GetOntvangenToeslagenAsync(string peildatum)
            {
                // Single peildatum argument at position 0, pairing with typeof(string).
                var arguments = new object[] {peildatum};
                // Same pattern as GetKotKlantbeeldAsync, differing only in the method name and the
                // OntvangenToeslagenDtoModel content type.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.OntvangenToeslagenDtoModel>>)requestBuilder.BuildRestResultFuncForMethod("GetOntvangenToeslagenAsync", new global::System.Type[] { typeof(string) })(Client, arguments);
            }
            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.HuurtoeslagKlantbeeldDto>> GetHuurtoeslagKlantbeeldAsync(string peildatum)
            {
                // peildatum is boxed into a one-element array; a null peildatum becomes a null
                // element.
                var arguments = new object[] {peildatum};
                // Resolves GetHuurtoeslagKlantbeeldAsync; the cast type must match the interface's
                // ApiResponse of HuurtoeslagKlantbeeldDto.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.HuurtoeslagKlantbeeldDto>>)requestBuilder.BuildRestResultFuncForMethod("GetHuurtoeslagKlantbeeldAsync", new global::System.Type[] { typeof(string) })(Client, arguments);
            }
            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.ZorgtoeslagKlantbeeldDto>> GetZorgtoeslagKlantbeeldAsync(string peildatum)
            {
                // One string argument, in the same form as the other peildatum methods.
                var arguments = new object[] {peildatum};
                // Resolves GetZorgtoeslagKlantbeeldAsync with a single string parameter and casts
                // to its ApiResponse type.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.ZorgtoeslagKlantbeeldDto>>)requestBuilder.BuildRestResultFuncForMethod("GetZorgtoeslagKlantbeeldAsync", new global::System.Type[] { typeof(string) })(Client, arguments);
            }
            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.KgbKlantbeeldDto>> GetKgbKlantbeeldAsync(string peildatum)
            {
                // peildatum is the only argument for GetKgbKlantbeeldAsync.
                var arguments = new object[] {peildatum};
                // The name string and the one-element type list must match the interface method
                // exactly, or the builder cannot find it.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.KgbKlantbeeldDto>>)requestBuilder.BuildRestResultFuncForMethod("GetKgbKlantbeeldAsync", new global::System.Type[] { typeof(string) })(Client, arguments);
            }
            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.InkomensModelDto>> GetInkomensAsync(string peildatum)
            {
                // peildatum is the only argument for GetInkomensAsync.
                var arguments = new object[] {peildatum};
                // Resolves GetInkomensAsync; the content type InkomensModelDto is taken from the
                // interface return type that this cast repeats.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.InkomensModelDto>>)requestBuilder.BuildRestResultFuncForMethod("GetInkomensAsync", new global::System.Type[] { typeof(string) })(Client, arguments);
            }
            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.KinderopvangInstelling> GetInstellingAsync(string idKoi, bool isBuitenland)
            {
                // idKoi goes first and isBuitenland second, with the bool boxed, matching
                // typeof(string) then typeof(bool). For example, "123" and true give the array
                // {"123", true}.
                var arguments = new object[] {idKoi, isBuitenland};
                // Unlike the six peildatum methods in this class, GetInstellingAsync resolves to a
                // bare KinderopvangInstelling rather than an ApiResponse wrapper, so only the
                // deserialized content reaches the caller.
                return (global::System.Threading.Tasks.Task<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.KinderopvangInstelling>)requestBuilder.BuildRestResultFuncForMethod("GetInstellingAsync", new global::System.Type[] { typeof(string), typeof(bool) })(Client, arguments);
            }
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.KotKlantbeeldDto>> global::SELRANEX.Net.Services.Backend.ApiModel.KBD.IKlantBeeld.GetKotKlantbeeldAsync(string peildatum)
            {
                // Explicit IKlantBeeld.GetKotKlantbeeldAsync; it packs peildatum exactly as the
                // public method does.
                var arguments = new object[] {peildatum};
                // Keep in step with the public GetKotKlantbeeldAsync, since both resolve the same
                // interface method.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.KotKlantbeeldDto>>)requestBuilder.BuildRestResultFuncForMethod("GetKotKlantbeeldAsync", new global::System.Type[] { typeof(string) })(Client, arguments);
            }
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.OntvangenToeslagenDtoModel>> global::SELRANEX.Net.Services.Backend.ApiModel.KBD.IKlantBeeld.GetOntvangenToeslagenAsync(string peildatum)
            {
                // Explicit IKlantBeeld.GetOntvangenToeslagenAsync, with the single peildatum
                // argument.
                var arguments = new object[] {peildatum};
                // Same name, type list and cast as the public GetOntvangenToeslagenAsync.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.OntvangenToeslagenDtoModel>>)requestBuilder.BuildRestResultFuncForMethod("GetOntvangenToeslagenAsync", new global::System.Type[] { typeof(string) })(Client, arguments);
            }
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.HuurtoeslagKlantbeeldDto>> global::SELRANEX.Net.Services.Backend.ApiModel.KBD.IKlantBeeld.GetHuurtoeslagKlantbeeldAsync(string peildatum)
            {
                // Explicit IKlantBeeld.GetHuurtoeslagKlantbeeldAsync, with the single peildatum
                // argument.
                var arguments = new object[] {peildatum};
                // Mirrors the public method's lookup and cast exactly.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.HuurtoeslagKlantbeeldDto>>)requestBuilder.BuildRestResultFuncForMethod("GetHuurtoeslagKlantbeeldAsync", new global::System.Type[] { typeof(string) })(Client, arguments);
            }
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.ZorgtoeslagKlantbeeldDto>> global::SELRANEX.Net.Services.Backend.ApiModel.KBD.IKlantBeeld.GetZorgtoeslagKlantbeeldAsync(string peildatum)
            {
                // Explicit IKlantBeeld.GetZorgtoeslagKlantbeeldAsync, with the single peildatum
                // argument.
                var arguments = new object[] {peildatum};
                // Mirrors the public GetZorgtoeslagKlantbeeldAsync lookup and cast.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.ZorgtoeslagKlantbeeldDto>>)requestBuilder.BuildRestResultFuncForMethod("GetZorgtoeslagKlantbeeldAsync", new global::System.Type[] { typeof(string) })(Client, arguments);
            }
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.KgbKlantbeeldDto>> global::SELRANEX.Net.Services.Backend.ApiModel.KBD.IKlantBeeld.GetKgbKlantbeeldAsync(string peildatum)
            {
                // Explicit IKlantBeeld.GetKgbKlantbeeldAsync, with the single peildatum argument.
                var arguments = new object[] {peildatum};
                // Mirrors the public GetKgbKlantbeeldAsync lookup and cast.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.KgbKlantbeeldDto>>)requestBuilder.BuildRestResultFuncForMethod("GetKgbKlantbeeldAsync", new global::System.Type[] { typeof(string) })(Client, arguments);
            }
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.InkomensModelDto>> global::SELRANEX.Net.Services.Backend.ApiModel.KBD.IKlantBeeld.GetInkomensAsync(string peildatum)
            {
                // Explicit IKlantBeeld.GetInkomensAsync, with the single peildatum argument.
                var arguments = new object[] {peildatum};
                // Mirrors the public GetInkomensAsync lookup and cast.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.InkomensModelDto>>)requestBuilder.BuildRestResultFuncForMethod("GetInkomensAsync", new global::System.Type[] { typeof(string) })(Client, arguments);
            }
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.KinderopvangInstelling> global::SELRANEX.Net.Services.Backend.ApiModel.KBD.IKlantBeeld.GetInstellingAsync(string idKoi, bool isBuitenland)
            {
                // Explicit IKlantBeeld.GetInstellingAsync; the string-then-bool order must match
                // the type list on the next line.
                var arguments = new object[] {idKoi, isBuitenland};
                // Same (string, bool) lookup as the public GetInstellingAsync, resolving to a bare
                // KinderopvangInstelling.
                return (global::System.Threading.Tasks.Task<global::SELRANEX.Net.Services.Backend.ApiModel.KBD.KinderopvangInstelling>)requestBuilder.BuildRestResultFuncForMethod("GetInstellingAsync", new global::System.Type[] { typeof(string), typeof(bool) })(Client, arguments);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::SELRANEX.NetRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude = true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private sealed partial class SELRANEXNetServicesBackendApiModelMACIMac
            : global::SELRANEX.Net.Services.Backend.ApiModel.MAC.IMac
        {
            /// <summary>
            /// Request builder for the single IMac method.
            /// </summary>
            readonly global::Refit.IRequestBuilder requestBuilder;
            /// <summary>
            /// HttpClient used for DeleteAllRegistrationsAsync requests.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Stores the client and builder without checks.
            /// </summary>
            public SELRANEXNetServicesBackendApiModelMACIMac(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Data.Models.DeleteUserResponse>> DeleteAllRegistrationsAsync(global::SELRANEX.Net.Data.Models.DeleteUserRequest request)
            {
                // The request object is passed as the only argument. How it is written into the
                // HTTP request is decided by the interface method's attributes, not here.
                var arguments = new object[] {request};
                // The type list uses the declared DeleteUserRequest type, not request.GetType(),
                // so an instance of a derived type still resolves the same interface method. The
                // result is cast to ApiResponse of DeleteUserResponse.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Data.Models.DeleteUserResponse>>)requestBuilder.BuildRestResultFuncForMethod("DeleteAllRegistrationsAsync", new global::System.Type[] { typeof(global::SELRANEX.Net.Data.Models.DeleteUserRequest) })(Client, arguments);
            }
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Data.Models.DeleteUserResponse>> global::SELRANEX.Net.Services.Backend.ApiModel.MAC.IMac.DeleteAllRegistrationsAsync(global::SELRANEX.Net.Data.Models.DeleteUserRequest request)
            {
                // Explicit IMac implementation, packing request the same way as the public method.
                var arguments = new object[] {request};
                // Identical lookup to the public DeleteAllRegistrationsAsync; change both
                // together.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Data.Models.DeleteUserResponse>>)requestBuilder.BuildRestResultFuncForMethod("DeleteAllRegistrationsAsync", new global::System.Type[] { typeof(global::SELRANEX.Net.Data.Models.DeleteUserRequest) })(Client, arguments);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::SELRANEX.NetRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude = true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private sealed partial class SELRANEXNetServicesBackendApiModelMPOIAfgenomenOpvangGegevens
            : global::SELRANEX.Net.Services.Backend.ApiModel.MPO.IAfgenomenOpvangGegevens
        {
            /// <summary>
            /// Request builder shared by the two IAfgenomenOpvangGegevens methods.
            /// </summary>
            readonly global::Refit.IRequestBuilder requestBuilder;
            /// <summary>
            /// HttpClient passed to both request functions of this class.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Records the client and builder, with no checks.
            /// </summary>
            public SELRANEXNetServicesBackendApiModelMPOIAfgenomenOpvangGegevens(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.ApiResponse<bool>> GetIsDeelnemerPilotAsync()
            {
                // GetIsDeelnemerPilotAsync takes no parameters, so the array is empty.
                var arguments = new object[] {};
                // The content type is bool wrapped in ApiResponse, so the caller reads the value
                // from the response wrapper rather than receiving a bare bool.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<bool>>)requestBuilder.BuildRestResultFuncForMethod("GetIsDeelnemerPilotAsync", System.Array.Empty<global::System.Type>())(Client, arguments);
            }
            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.MPO.AfgenomenUren>> GetAfgenomenUrenAsync(int jaar)
            {
                // jaar is boxed as an int at position 0, pairing with typeof(int).
                var arguments = new object[] {jaar};
                // Resolves GetAfgenomenUrenAsync with one int parameter and casts to ApiResponse
                // of AfgenomenUren.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.MPO.AfgenomenUren>>)requestBuilder.BuildRestResultFuncForMethod("GetAfgenomenUrenAsync", new global::System.Type[] { typeof(int) })(Client, arguments);
            }
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Refit.ApiResponse<bool>> global::SELRANEX.Net.Services.Backend.ApiModel.MPO.IAfgenomenOpvangGegevens.GetIsDeelnemerPilotAsync()
            {
                // Explicit interface implementation with the same empty argument array.
                var arguments = new object[] {};
                // Same name and empty type list as the public GetIsDeelnemerPilotAsync.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<bool>>)requestBuilder.BuildRestResultFuncForMethod("GetIsDeelnemerPilotAsync", System.Array.Empty<global::System.Type>())(Client, arguments);
            }
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.MPO.AfgenomenUren>> global::SELRANEX.Net.Services.Backend.ApiModel.MPO.IAfgenomenOpvangGegevens.GetAfgenomenUrenAsync(int jaar)
            {
                // Explicit interface implementation; jaar is packed exactly as in the public
                // method.
                var arguments = new object[] {jaar};
                // Mirrors the public GetAfgenomenUrenAsync lookup and cast.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::SELRANEX.Net.Services.Backend.ApiModel.MPO.AfgenomenUren>>)requestBuilder.BuildRestResultFuncForMethod("GetAfgenomenUrenAsync", new global::System.Type[] { typeof(int) })(Client, arguments);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::SELRANEX.NetRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude = true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private sealed partial class SELRANEXNetServicesBackendApiModelPIMIPoortInMapper
            : global::SELRANEX.Net.Services.Backend.ApiModel.PIM.IPoortInMapper
        {
            /// <summary>
            /// Request builder for the five IPoortInMapper methods.
            /// </summary>
            readonly global::Refit.IRequestBuilder requestBuilder;
            /// <summary>
            /// HttpClient shared by all five IPoortInMapper request functions.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Stores the client and builder; this class holds no other state.
            /// </summary>
            public SELRANEXNetServicesBackendApiModelPIMIPoortInMapper(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>> SetInkomenAsync(global::SELRANEX.Net.Services.Backend.ApiModel.PIM.InkomenWijzigenRequest request)
            {
                // The InkomenWijzigenRequest is the single argument, boxed only as a reference in
                // the object array.
                var arguments = new object[] {request};
                // The lookup is keyed on the InkomenWijzigenRequest parameter type. All five
                // methods in this class return ApiResponse wrapping Task, so callers receive the
                // response object, not a body.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>>)requestBuilder.BuildRestResultFuncForMethod("SetInkomenAsync", new global::System.Type[] { typeof(global::SELRANEX.Net.Services.Backend.ApiModel.PIM.InkomenWijzigenRequest) })(Client, arguments);
            }
            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>> SetOpvangAsync(global::SELRANEX.Net.Services.Backend.ApiModel.PIM.OpvangWijzigenRequest request)
            {
                // The OpvangWijzigenRequest is the single argument.
                var arguments = new object[] {request};
                // Resolves SetOpvangAsync by name and its OpvangWijzigenRequest parameter type.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>>)requestBuilder.BuildRestResultFuncForMethod("SetOpvangAsync", new global::System.Type[] { typeof(global::SELRANEX.Net.Services.Backend.ApiModel.PIM.OpvangWijzigenRequest) })(Client, arguments);
            }
            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>> StopDoelgroepAsync(global::SELRANEX.Net.Services.Backend.ApiModel.PIM.DoelgroepStoppenRequest request)
            {
                // The DoelgroepStoppenRequest is the single argument.
                var arguments = new object[] {request};
                // Resolves StopDoelgroepAsync by name and its DoelgroepStoppenRequest parameter
                // type.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>>)requestBuilder.BuildRestResultFuncForMethod("StopDoelgroepAsync", new global::System.Type[] { typeof(global::SELRANEX.Net.Services.Backend.ApiModel.PIM.DoelgroepStoppenRequest) })(Client, arguments);
            }
            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>> StartDagtakenAsync(global::SELRANEX.Net.Services.Backend.ApiModel.PIM.StartDagtakenRequest request)
            {
                // The StartDagtakenRequest is the single argument.
                var arguments = new object[] {request};
                // Resolves StartDagtakenAsync; its parameter type distinguishes it from
                // StopDagtakenAsync even though both take one request object.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>>)requestBuilder.BuildRestResultFuncForMethod("StartDagtakenAsync", new global::System.Type[] { typeof(global::SELRANEX.Net.Services.Backend.ApiModel.PIM.StartDagtakenRequest) })(Client, arguments);
            }
            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>> StopDagtakenAsync(global::SELRANEX.Net.Services.Backend.ApiModel.PIM.StopDagtakenRequest request)
            {
                // The StopDagtakenRequest is the single argument.
                var arguments = new object[] {request};
                // Resolves StopDagtakenAsync by name and its StopDagtakenRequest parameter type.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>>)requestBuilder.BuildRestResultFuncForMethod("StopDagtakenAsync", new global::System.Type[] { typeof(global::SELRANEX.Net.Services.Backend.ApiModel.PIM.StopDagtakenRequest) })(Client, arguments);
            }
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>> global::SELRANEX.Net.Services.Backend.ApiModel.PIM.IPoortInMapper.SetInkomenAsync(global::SELRANEX.Net.Services.Backend.ApiModel.PIM.InkomenWijzigenRequest request)
            {
                // Explicit IPoortInMapper.SetInkomenAsync, packing request as the public method
                // does.
                var arguments = new object[] {request};
                // Must match the public SetInkomenAsync in name, type list and cast.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>>)requestBuilder.BuildRestResultFuncForMethod("SetInkomenAsync", new global::System.Type[] { typeof(global::SELRANEX.Net.Services.Backend.ApiModel.PIM.InkomenWijzigenRequest) })(Client, arguments);
            }
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>> global::SELRANEX.Net.Services.Backend.ApiModel.PIM.IPoortInMapper.SetOpvangAsync(global::SELRANEX.Net.Services.Backend.ApiModel.PIM.OpvangWijzigenRequest request)
            {
                // Explicit IPoortInMapper.SetOpvangAsync.
                var arguments = new object[] {request};
                // Same lookup and cast as the public SetOpvangAsync.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>>)requestBuilder.BuildRestResultFuncForMethod("SetOpvangAsync", new global::System.Type[] { typeof(global::SELRANEX.Net.Services.Backend.ApiModel.PIM.OpvangWijzigenRequest) })(Client, arguments);
            }
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>> global::SELRANEX.Net.Services.Backend.ApiModel.PIM.IPoortInMapper.StopDoelgroepAsync(global::SELRANEX.Net.Services.Backend.ApiModel.PIM.DoelgroepStoppenRequest request)
            {
                // Explicit IPoortInMapper.StopDoelgroepAsync.
                var arguments = new object[] {request};
                // Same lookup and cast as the public StopDoelgroepAsync.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>>)requestBuilder.BuildRestResultFuncForMethod("StopDoelgroepAsync", new global::System.Type[] { typeof(global::SELRANEX.Net.Services.Backend.ApiModel.PIM.DoelgroepStoppenRequest) })(Client, arguments);
            }
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>> global::SELRANEX.Net.Services.Backend.ApiModel.PIM.IPoortInMapper.StartDagtakenAsync(global::SELRANEX.Net.Services.Backend.ApiModel.PIM.StartDagtakenRequest request)
            {
                // Explicit IPoortInMapper.StartDagtakenAsync.
                var arguments = new object[] {request};
                // Same lookup and cast as the public StartDagtakenAsync.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>>)requestBuilder.BuildRestResultFuncForMethod("StartDagtakenAsync", new global::System.Type[] { typeof(global::SELRANEX.Net.Services.Backend.ApiModel.PIM.StartDagtakenRequest) })(Client, arguments);
            }
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>> global::SELRANEX.Net.Services.Backend.ApiModel.PIM.IPoortInMapper.StopDagtakenAsync(global::SELRANEX.Net.Services.Backend.ApiModel.PIM.StopDagtakenRequest request)
            {
                // Explicit IPoortInMapper.StopDagtakenAsync.
                var arguments = new object[] {request};
                // Same lookup and cast as the public StopDagtakenAsync.
                return (global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::System.Threading.Tasks.Task>>)requestBuilder.BuildRestResultFuncForMethod("StopDagtakenAsync", new global::System.Type[] { typeof(global::SELRANEX.Net.Services.Backend.ApiModel.PIM.StopDagtakenRequest) })(Client, arguments);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::SELRANEX.NetRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude = true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private sealed partial class SELRANEXNetServicesBackendApiModelPVAIParametersVoorApp
            : global::SELRANEX.Net.Services.Backend.ApiModel.PVA.IParametersVoorApp
        {
            /// <summary>
            /// Request builder for the single IParametersVoorApp method.
            /// </summary>
            readonly global::Refit.IRequestBuilder requestBuilder;
            /// <summary>
            /// HttpClient used for GetParametersAsync requests.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Stores the client and builder without checks.
            /// </summary>
            public SELRANEXNetServicesBackendApiModelPVAIParametersVoorApp(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::SELRANEX.Net.Services.Backend.ApiModel.PVA.ParametersVoorApp> GetParametersAsync()
            {
                // GetParametersAsync takes no parameters, so the array is empty.
                var arguments = new object[] {};
                // Resolves to a bare ParametersVoorApp rather than an ApiResponse, so callers
                // receive only the deserialized content.
                return (global::System.Threading.Tasks.Task<global::SELRANEX.Net.Services.Backend.ApiModel.PVA.ParametersVoorApp>)requestBuilder.BuildRestResultFuncForMethod("GetParametersAsync", System.Array.Empty<global::System.Type>())(Client, arguments);
            }
            /// <inheritdoc />
            global::System.Threading.Tasks.Task<global::SELRANEX.Net.Services.Backend.ApiModel.PVA.ParametersVoorApp> global::SELRANEX.Net.Services.Backend.ApiModel.PVA.IParametersVoorApp.GetParametersAsync()
            {
                // Explicit IParametersVoorApp implementation with the same empty argument array.
                var arguments = new object[] {};
                // Identical to the public GetParametersAsync body; both resolve the same
                // parameterless interface method.
                return (global::System.Threading.Tasks.Task<global::SELRANEX.Net.Services.Backend.ApiModel.PVA.ParametersVoorApp>)requestBuilder.BuildRestResultFuncForMethod("GetParametersAsync", System.Array.Empty<global::System.Type>())(Client, arguments);
            }
        }
    }
}
