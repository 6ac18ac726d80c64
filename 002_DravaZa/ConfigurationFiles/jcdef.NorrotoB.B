<?xml version="1.0" encoding="utf-8"?>
<Definitions>
  <ReleaseName>NorrotoB.1</ReleaseName>
  <Groups>
    <Group name="Settings">
      <Group name="General">
        <EditInfo item="spB_UnitName"/>
        <EditInfo item="apB_NumberOfZones"/>
        <EditInfo item="apB_ZoneCycleSec"/>
      </Group>
    </Group>
  </Groups>
</Definitions>
