/*
 * AutoMapper type converter that translates the jaaroverzicht kinderopvang type from the MPO API
 * model into the app's KinderopvangType. DO, BSO and Onbekend each map to one value; the
 * destination and context arguments are ignored.
 */
using AutoMapper;
using SELRANEX.Net.Data.Enums;
using SELRANEX.Net.Services.Backend.ApiModel.MPO;
using System;

namespace SELRANEX.Net.Mappers
{
    public class KinderopvangTypeConverter : ITypeConverter<AfgenomenUren_JaaroverzichtKinderopvangType, KinderopvangType>
    {
        public KinderopvangType Convert(AfgenomenUren_JaaroverzichtKinderopvangType source, KinderopvangType destination,
            ResolutionContext context)
        {
            KinderopvangType type;
            switch (source)
            {
                case AfgenomenUren_JaaroverzichtKinderopvangType.DO:
                    type = KinderopvangType.Dagopvang;
                    break;
                case AfgenomenUren_JaaroverzichtKinderopvangType.BSO:
                    type = KinderopvangType.BuitenschoolseOpvang;
                    break;
                case AfgenomenUren_JaaroverzichtKinderopvangType.Onbekend:
                    type = KinderopvangType.Unknown;
                    break;
                // Any other value, such as an undefined integer cast to the enum, throws
                // ArgumentOutOfRangeException instead of mapping to Unknown.
                default:
                    throw new ArgumentOutOfRangeException(nameof(source), source, null);
            }

            return type;
        }
    }
}
