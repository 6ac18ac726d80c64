<?xml version="1.0" encoding="utf-8"?>
<Definitions>
  <ReleaseName>NorrotoC.1</ReleaseName>
  <Groups>
    <Group name="Settings">
      <Group name="General">
        <EditInfo item="spC_UnitName"/>
        <EditInfo item="apC_NumberOfZones"/>
        <EditInfo item="apC_ZoneCycleSec"/>
      </Group>
    </Group>
  </Groups>
</Definitions>
