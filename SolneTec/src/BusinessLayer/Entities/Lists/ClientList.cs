/*
 * Loads clients through the client CRUD and turns the loaded records into id-to-text pairs for
 * selection lists.
 */
using System;
using System.Linq;
using SolneTec.DatabaseLayer.DataCrud;
using Norlania.BusinessLogic;
using Norlania.Library.DataStructure;
using Norlania.Library.DataTypes;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class ClientList : GenericEntityList<Client>, ICoupleDataList
    {
        public ClientList()
        {
            SetCrud(ClientCrud.Instance);
        }

        #region ICoupleDataList

        public CoupleDataList GetCoupleDataList()
        {
            var result = new CoupleDataList();

            // Each raw record is wrapped in a Client so its formatted name and address properties
            // can be used.
            foreach (Client client in _dataList.Cast<SolneTec.DatabaseLayer.DataTypes.ClientData>().Select(data => new Client(data)))
            {
                // Joins last-name-first name, number, sentence-cased city and street with house
                // number by ", "; the Trim turns a missing street and house number into an empty
                // string rather than a single space.
                result.Add(client.Id, StringTools.JoinSkipEmpty(", ", client.LastNameFirstName, client.Number, StringTools.ConvertCityNameToSentenceCase(client.City), (client.StreetName + " " + client.HouseNumber).Trim()));
            }

            return result;
        }

        #endregion ICoupleDataList
    }
}
