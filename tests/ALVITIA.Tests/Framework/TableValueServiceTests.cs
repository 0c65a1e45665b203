using System;
using System.Collections.Generic;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Xunit;

namespace ALVITIA.Tests.Framework
{
    public class TableValueServiceTests
    {
        public sealed class CityTable : Table
        {
            public CityTable() : base("test_value_city", typeof(CityModel))
            {
                this.AddMapping("city_name", typeof(string));
            }
        }

        [Table("test_value_city")]
        public sealed class CityModel : Model<CityTable>
        {
            public CityModel(ModelParameters parameters) : base(parameters) { }

            [Column("city_name")]
            public string city_name { get => GetPropertyValue<string>(nameof(city_name)); set => SetPropertyValue(nameof(city_name), value); }
        }

        private static readonly PropertyNameHash CityName = (PropertyNameHash)PropertyNameHashing.Compute("city_name");

        private static ITableValueService _service(Type type)
        {
            var wrapper = new Wrapper();
            wrapper.Services.AddFromAssembly<TableValueService_V1>();
            return (ITableValueService)wrapper.Services.Get(type, canFail: false);
        }

        [Theory]
        [InlineData(typeof(TableValueService_V1))]
        [InlineData(typeof(TableValueService_V2))]
        [InlineData(typeof(TableValueService_V3))]
        [InlineData(typeof(TableValueService_V4))]
        [InlineData(typeof(TableValueService_V5))]
        public void LookupFindsTheValueOfItsRowAndTableOnly(Type type)
        {
            var service = _service(type);

            service.SetPropertyValue((RowObjectIdentifier)1, (TableIndex)7, (RowUniqueIdentifier)42, CityName, "berlin");

            Assert.Equal("berlin", service.GetPropertyValue<string>((RowObjectIdentifier)2, (TableIndex)7, (RowUniqueIdentifier)42, CityName));
            Assert.Equal("none", service.GetPropertyValue((RowObjectIdentifier)2, (TableIndex)8, (RowUniqueIdentifier)42, CityName, "none"));
        }

        [Fact]
        public void SettingAValueTellsEveryRegisteredCopyOfTheRowButNotARemovedOne()
        {
            var service = _service(typeof(TableValueService_V1));
            var first = new CityModel(new ModelParameters());
            var second = new CityModel(new ModelParameters());
            var changed = new List<string>();
            first.PropertyChanged += (s, e) => changed.Add("first " + e.PropertyName);
            second.PropertyChanged += (s, e) => changed.Add("second " + e.PropertyName);
            service.AddObject(first.object_id, (TableIndex)7, (RowUniqueIdentifier)42, first);
            service.AddObject(second.object_id, (TableIndex)7, (RowUniqueIdentifier)42, second);
            service.RemoveObject(second.object_id, (TableIndex)7, (RowUniqueIdentifier)42, second);

            service.SetPropertyValue(first.object_id, (TableIndex)7, (RowUniqueIdentifier)42, CityName, "hamburg");

            Assert.Equal(new[] { "first city_name" }, changed);
        }
    }
}
