/*
 * Registers AutoMapper maps that turn an AfgenomenUren API model into an
 * AfgenomenOpvangGegevensModel, walking down through the nested Kinderen, Instellingen and
 * Jaaroverzicht members and using custom converters for date strings and the childcare type.
 */
using System;
using AutoMapper;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Services.Backend.ApiModel.MPO;

namespace SELRANEX.Net.Mappers
{
    public class MappingProfile : Profile
    {
        public MappingProfile()
        {
            // Any string mapped onto a DateTimeOffset? by the maps below goes through
            // DateTimeOffsetTypeConverter.
            CreateMap<string, DateTimeOffset?>().ConvertUsing(new DateTimeOffsetTypeConverter());

            CreateMap<AfgenomenUren_JaaroverzichtKinderopvangType, KinderopvangType>()
                .ConvertUsing(new KinderopvangTypeConverter());

            // The source member KinderopvangType lands in KinderopvangSoort, and its value is
            // converted by the enum map above.
            CreateMap<AfgenomenUren_Jaaroverzicht, MaandGegevens>()
                .ForMember(dest => dest.KinderopvangSoort, source => source
                    .MapFrom(x => x.KinderopvangType));

            CreateMap<AfgenomenUren_Instellingen, KOInstelling>()
                .ForMember(dest => dest.Jaaroverzicht, source => source
                .MapFrom(x => x.Jaaroverzicht));
            
            CreateMap<AfgenomenUren_Kinderen, Kind>()
                .ForMember(dest => dest.Instellingen, source => source
                .MapFrom(x => x.Instellingen));
            
            // The nested members map through the element maps declared above.
            CreateMap<AfgenomenUren, AfgenomenOpvangGegevensModel>()
                .ForMember(dest => dest.Kinderen, source => source
                .MapFrom(x => x.Kinderen));
        }
    }
}
